/*
 * Show builds the dialog for the requested licence type (Professional by default), runs it modally
 * and disposes it afterwards. Activate and Enter call OnActivate, which passes the trimmed key to
 * the static Activate callback. On success OnActivate sets DialogResult to OK, which closes the
 * dialog. Any exception is traced and shown in a message box, and the dialog stays open for
 * another try. Cancel and Escape return Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common
{
	/// <summary>
	/// The licence key dialog: the key entered is handed to the activation callback, whose
	/// failure is shown. OK is returned only when the activation succeeds.
	/// </summary>
	public sealed class LicenseForm : Form
	{
		/// <summary>
		/// The fixed width sets the dialog's width, since the form auto-sizes around its controls.
		/// </summary>
		private readonly TextBox keyBox = new TextBox { Width = 320 };

		/// <summary>Activates a licence key; set by the app. Throws when the key is refused.</summary>
		public static Action<string> Activate { get; set; }

		private LicenseForm(IProductInfo productInfo, LicenseType requested)
		{
			// A null product info leaves the caption empty, and that caption also titles the error
			// boxes.
			this.Text = productInfo != null ? productInfo.GetString(ProductInfoString.ProductName) : string.Empty;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Padding = new Padding(12);
			FlowLayoutPanel layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
			// The enum name becomes the label, e.g. "Professional licence key:".
			layout.Controls.Add(new Label { Text = requested + " licence key:", AutoSize = true });
			layout.Controls.Add(this.keyBox);
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
			Button activate = new Button { Text = "Activate", AutoSize = true };
			// Only Cancel carries a DialogResult, so Activate never closes the dialog by itself.
			Button cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
			activate.Click += this.OnActivate;
			buttons.Controls.Add(activate);
			buttons.Controls.Add(cancel);
			layout.Controls.Add(buttons);
			this.Controls.Add(layout);
			this.AcceptButton = activate;
			this.CancelButton = cancel;
		}

		public static DialogResult Show(IProductInfo productInfo)
		{
			return Show(productInfo, LicenseType.Professional);
		}

		public static DialogResult Show(IProductInfo productInfo, LicenseType requested)
		{
			using (LicenseForm form = new LicenseForm(productInfo, requested))
				return form.ShowDialog();
		}

		private void OnActivate(object sender, EventArgs e)
		{
			try
			{
				// A missing callback takes the same path as a refused key.
				if (Activate == null)
					throw new InvalidOperationException("Licence activation is not available.");
				// An empty key is still handed to the callback.
				Activate(this.keyBox.Text.Trim());
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception exception)
			{
				Tracer.WriteError(exception);
				MessageBox.Show(this, exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
