// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
namespace DevExpress.XtraBars
{
	public class BarManagerProperties
	{
		public bool AllowLinkLighting { get; set; }

		public bool ScaleIcons { get; set; }
	}
}
