namespace Devart.Common
{
	/// <summary>Flags of SetWindowPos.</summary>
	[System.Flags]
	public enum SetWindowPosFlags : uint
	{
		SWP_NOSIZE = 0x0001,
		SWP_NOMOVE = 0x0002,
		SWP_NOZORDER = 0x0004,
		SWP_NOACTIVATE = 0x0010
	}
}
