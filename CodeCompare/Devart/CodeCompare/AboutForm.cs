/*
 * Builds the About box in code. The form sizes itself to a top-down panel holding the product's
 * image, its name with the version, the licence type and an OK button. All of these values come
 * from the product info held by GlobalServices.
 */
using System.Windows.Forms;
using Devart.Common;

namespace Devart.CodeCompare
{
    /// <summary>The About box: the product's icon, name, version and licence.</summary>
    public sealed class AboutForm : Form
    {
        public AboutForm()
        {
            // ProductInfo falls back to the root container when no product info was set, and a
            // null result throws on the next line.
            IProductInfo productInfo = GlobalServices.ProductInfo;
            this.Text = productInfo.GetString(ProductInfoString.ProductName);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            // A fixed modal box with no minimize or maximize buttons and no taskbar entry.
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.AutoSize = true;
            // Grow and shrink makes the form fit the panel exactly and leaves nothing for the user
            // to resize.
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Padding = new Padding(12);
            FlowLayoutPanel layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            layout.Controls.Add(new PictureBox { Image = productInfo.GetImage(ProductImage.Application), SizeMode = PictureBoxSizeMode.AutoSize });
            layout.Controls.Add(new Label { Text = this.Text + " " + productInfo.GetString(ProductInfoString.VersionString), AutoSize = true });
            layout.Controls.Add(new Label { Text = productInfo.CurrentLicense.LicenseType.ToString(), AutoSize = true });
            Button ok = new Button { Text = "OK", AutoSize = true, DialogResult = DialogResult.OK };
            layout.Controls.Add(ok);
            this.Controls.Add(layout);
            // OK is both the accept and the cancel button, so Enter and Escape both close the box
            // with OK.
            this.AcceptButton = this.CancelButton = ok;
        }
    }
}
