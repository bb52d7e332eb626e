/*
 * Label anchored on all sides, with flat style, fixed size and top-centred text that shows two
 * evaluation messages from the resource strings on separate lines.
 */
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Controls;
using Devart.FileCompare.Controls;
using Devart.FileCompare.Filters;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Common;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Vs {
	internal sealed class FlatTopCenterLabel : Label {
  
		public FlatTopCenterLabel () {
			TextAlign = ContentAlignment.TopCenter;
			this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.AutoSize = false;
			FlatStyle = FlatStyle.Flat;
      this.Text = StringsRes.VisualStudioVersionDaysCounter + "\r\n" + StringsRes.VisualStudioVersionEvaluationMode;
		}
	}

}
