// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
namespace DevExpress.XtraBars
{
	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; }

		public bool DisableClose { get; set; }

		public bool DisableCustomization { get; set; }

		public bool DrawDragBorder { get; set; }

		public bool UseWholeRow { get; set; }
	}
}
