namespace Devart.Common
{
	/// <summary>Flags of SetWindowPos.</summary>
	[System.Flags]
	public enum SetWindowPosFlags : uint
	{
		SWP_NOACTIVATE = 0x0010
	}
}
