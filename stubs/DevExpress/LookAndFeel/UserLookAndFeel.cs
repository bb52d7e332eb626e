// Stands in for DevExpress look-and-feel settings (DevExpress.LookAndFeel), not available here.
namespace DevExpress.LookAndFeel
{
	public class UserLookAndFeel
	{
		public bool UseDefaultLookAndFeel { get; set; }

		public LookAndFeelStyle Style { get; set; }
	}
}
