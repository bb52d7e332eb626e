using System.Windows.Forms;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Base of the tool windows modules create. F1 opens the window's help topic when the window
	/// handles F1 itself.
	/// </summary>
	public class ToolWindowControl : UserControl, IToolWindowControl
	{
		public virtual IHelpContext HelpContext
		{
			get { return null; }
		}

		public string DocumentationUrl { get; set; }

		protected virtual bool HandleF1Help
		{
			get { return false; }
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.F1 && this.HandleF1Help)
			{
				IHelpContext context = this.HelpContext;
				Devart.Shell.Utils.OnlineDocumentationHelper.ShowHelp(context != null ? context.HelpKeyword : this.DocumentationUrl);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
