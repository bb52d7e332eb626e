// Stands in for DevExpress look-and-feel settings (DevExpress.LookAndFeel), not available here.
namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle
	{
		Flat,
		Style3D,
		Skin
	}
}
