// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
namespace DevExpress.XtraBars
{
	public enum BarCanDockStyle
	{
		Top
	}
}
