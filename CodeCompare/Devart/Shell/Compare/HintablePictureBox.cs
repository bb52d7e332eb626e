/*
 * Shows a titled tooltip over a picture box; the control owns its ToolTip and disposes it with
 * itself.
 */
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>A picture with a titled hint shown as its tooltip.</summary>
	public class HintablePictureBox : PictureBox
	{
		private readonly ToolTip toolTip = new ToolTip();
		private string hint = string.Empty;
		private string hintTitle = string.Empty;

		public string Hint
		{
			get { return this.hint; }
			set
			{
				this.hint = value ?? string.Empty;
				UpdateToolTip();
			}
		}

		public string HintTitle
		{
			get { return this.hintTitle; }
			set
			{
				this.hintTitle = value ?? string.Empty;
				UpdateToolTip();
			}
		}

		/// <summary>
		/// Setting either property reapplies both the title and the text, so they stay in step;
		/// null values have already been turned into empty strings.
		/// </summary>
		private void UpdateToolTip()
		{
			this.toolTip.ToolTipTitle = this.hintTitle;
			this.toolTip.SetToolTip(this, this.hint);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
