namespace Devart.Common
{
	/// <summary>Relations of GetWindow.</summary>
	public enum GetWindowCmd : uint
	{
		GW_HWNDFIRST = 0,
		GW_HWNDLAST = 1,
		GW_HWNDNEXT = 2,
		GW_HWNDPREV = 3,
		GW_OWNER = 4,
		GW_CHILD = 5
	}
}
