/*
 * Mouse actions over an editor; DoubleClick and DblClick share one value.
 */
namespace Devart.Shell
{
	public enum TextMouseAction
	{
		MouseMove,
		MouseDown,
		MouseUp,
		DblClick,
		DoubleClick = DblClick
	}
}
