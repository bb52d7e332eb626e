using System;

namespace Devart.Shell
{
	/// <summary>The scroll bars an editor shows; VerticalLeft puts the vertical one on the left.</summary>
	[Flags]
	public enum ScrollBars
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
		HorizontalAuto = 4,
		VerticalAuto = 8,
		VerticalLeft = 16
	}
}
