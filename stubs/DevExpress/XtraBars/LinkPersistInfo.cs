// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
namespace DevExpress.XtraBars
{
	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item)
		{
			this.Item = item;
		}

		public BarItem Item { get; private set; }
	}
}
