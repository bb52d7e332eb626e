using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>A user control that keeps its designed size: no automatic scaling by font or DPI.</summary>
	public class FixedUserControl : UserControl
	{
		public FixedUserControl()
		{
			this.AutoScaleMode = AutoScaleMode.None;
		}
	}
}
