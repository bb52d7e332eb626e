// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
namespace DevExpress.XtraBars
{
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
}
