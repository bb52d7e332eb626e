using DevExpress.XtraBars;

namespace Devart.Shell.Controls
{
	/// <summary>Applies the shell's visual style to toolbars.</summary>
	public static class ControlsHelper
	{
		/// <summary>The toolbar paint style of a visual style.</summary>
		public static string GetDevExpressStyle(VisualStyle style)
		{
			return style.ToString();
		}

		public static void SetupDevExpressStyle(BarAndDockingController controller, VisualStyle style)
		{
			controller.PaintStyleName = GetDevExpressStyle(style);
		}
	}
}
