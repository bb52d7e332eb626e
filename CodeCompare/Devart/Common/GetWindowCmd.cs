namespace Devart.Common
{
	/// <summary>Relations of GetWindow.</summary>
	public enum GetWindowCmd : uint
	{
		GW_CHILD = 5
	}
}
