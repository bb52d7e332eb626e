/*
 * Lets the user edit the ModifiedColor, MissingColor, NewColor and MovedColor values of a private
 * copy of CompareOptions, and shows them live on a drawn preview. SetOptions clones the incoming
 * options and GetOptions copies the edited copy back, so the caller sees nothing until GetOptions
 * runs. SetOptions must run before any color button or transparency box is used, because those
 * handlers read compareOptions without a null check. Each edit changes the copy and calls
 * UpdateVisuals, which invalidates the page and its children so the swatch buttons and the nested
 * ColorPreviewPanel repaint from the copy. One numeric box sets the alpha shared by the modified,
 * missing and new colors, and a second box sets the alpha of the moved color.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
	/// <summary>
	/// Control that represents the colors options page.
	/// </summary>
	public class ColorsPageControl: UserControl
	{
		/// <summary>
		/// Shared by every instance for the life of the process, so custom colors defined in one
		/// color dialog reappear in the next.
		/// </summary>
		private static int[] savedCustomColors;

		bool hideVsSpecificOptions = false;
		public bool HideVsSpecificOptions
		{
			get { return hideVsSpecificOptions; }
			set { hideVsSpecificOptions = value; }
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public ColorsPageControl()
		{
			InitializeComponent();
		}
	
		private ColorPreviewPanel previewControl;

		private int Transparency
		{
			get { return (int)this.tbTransparency.Value; }
		}
		private int MovedTransparency
		{
			get { return (int)this.tbMovedTransparency.Value; }
		}

		private CompareOptions compareOptions;

        /// <summary>
        /// Sets the specified options.
        /// </summary>
        /// <param name="compareOptions">The compare options.</param>
		public void SetOptions(CompareOptions compareOptions)
		{
			// Cloning keeps edits on a private copy until GetOptions copies them back with Assign,
			// so dropping the page leaves the caller's options unchanged.
			this.compareOptions = (CompareOptions)compareOptions.Clone();
			UpdateVisuals();
		}

        /// <summary>
        /// Gets the compare options.
        /// </summary>
        /// <param name="compareOptions">The compare options.</param>
		public void GetOptions(CompareOptions compareOptions)
		{
			compareOptions.Assign(this.compareOptions);
		}

        /// <summary>
        /// Updates the visual information in the colors page.
        /// </summary>
		public void UpdateVisuals()
		{
			this.Invalidate(true);
			// Math.Min clamps the alpha to the box's Maximum of 130, because a NumericUpDown
			// throws when given a value above Maximum. For example, an alpha of 200 shows as 130,
			// and ValueChanged then rewrites the modified, missing and new colors with alpha 130.
			// The next pass sets the same Value, and no further event fires.
			tbTransparency.Value = Math.Min(compareOptions.ModifiedColor.A, tbTransparency.Maximum);
			tbMovedTransparency.Value = Math.Min(compareOptions.MovedColor.A, tbMovedTransparency.Maximum);
		}

		private Color ChooseColor(Button sender, Color c)
		{
			return ChooseColor(sender, c, true);
		}

		private Color ChooseColor(Button sender, Color c, bool useAlpha)
		{
			using (PositionedColorDialog colorDialog = new PositionedColorDialog())
			{
				// Places the dialog 250 pixels left of the button and just below it, in screen
				// coordinates; PositionedColorDialog applies the point when the dialog
				// initialises.
				colorDialog.SetPosition(sender.PointToScreen(new Point(-250, sender.Height)));
				if (savedCustomColors != null)
					colorDialog.CustomColors = savedCustomColors;

				colorDialog.Color = c;
				colorDialog.FullOpen = true;
				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					// On OK the chosen RGB gets the regular transparency as alpha, or 255 when
					// useAlpha is false; on cancel the original color, alpha included, comes back
					// unchanged.
					c = Color.FromArgb(useAlpha ? Transparency : 255, colorDialog.Color);
				}
				// Saved even when the dialog is cancelled, so custom colors added before
				// cancelling are kept.
				savedCustomColors = colorDialog.CustomColors;
			}

			return c;
		}

		/// <summary>
		/// Applies the regular transparency to ModifiedColor, MissingColor and NewColor, keeping
		/// each RGB. InitializeComponent sets the starting Value of 128 before subscribing this
		/// handler, so the handler does not run during construction.
		/// </summary>
		private void tbTransparency_ValueChanged(object sender, EventArgs e)
		{
			compareOptions.ModifiedColor = Color.FromArgb(this.Transparency, compareOptions.ModifiedColor);
			compareOptions.MissingColor = Color.FromArgb(this.Transparency, compareOptions.MissingColor);
			compareOptions.NewColor = Color.FromArgb(this.Transparency, compareOptions.NewColor);
			UpdateVisuals();
		}

        /// <summary>
        /// Traps clicking the "restore default colors" button.
        /// </summary>
		private void btRestoreColors_Click(object sender, EventArgs e)
		{
            // Resets all four colors, alpha included; UpdateVisuals then moves both transparency
            // boxes to the defaults' alpha, clamped to 130.
            compareOptions.ModifiedColor = DefaultColors.DefaultModifiedBlockColor;
            compareOptions.MissingColor = DefaultColors.DefaultMissingBlockColor;
			compareOptions.NewColor = DefaultColors.DefaultNewBlockColor;
            compareOptions.MovedColor = DefaultColors.DefaultMovedBlockColor;

			UpdateVisuals();
		}

        /// <summary>
        /// Paints the color sample on a color button.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
		private void btRecentColor_Paint( object sender, PaintEventArgs e )
		{
			// Buttons can paint before SetOptions supplies options, so painting is skipped until
			// then.
			if (compareOptions == null)
				return;

			Color c;
			Control btn = (Control)sender;
			// Swatches are drawn opaque with alpha 255, so they show the hue whatever the
			// transparency. Any sender other than btNew and btMissing, btModified included, shows
			// ModifiedColor.
			if (sender == btNew) 
			{
				c = Color.FromArgb(255, compareOptions.NewColor);

			} 
			else if (sender == btMissing) 
			{
				c = Color.FromArgb(255, compareOptions.MissingColor);
			} 
			else 
			{ // btModified or other
				c = Color.FromArgb(255, compareOptions.ModifiedColor);
			}
			// The swatch is inset 4 pixels on each side, so a 42x20 button gets a 34x12 fill.
			e.Graphics.FillRectangle(new SolidBrush(c), new Rectangle(4, 4, btn.Width - 8, btn.Height - 8));
		}

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="T:System.Windows.Forms.UserControl"/> is reclaimed by garbage collection.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btModified = new System.Windows.Forms.Button();
            this.lModifiedColor = new System.Windows.Forms.Label();
            this.tbTransparency = new System.Windows.Forms.NumericUpDown();
            this.lTransparency = new System.Windows.Forms.Label();
            this.lMissingColor = new System.Windows.Forms.Label();
            this.btNew = new System.Windows.Forms.Button();
            this.lNewColor = new System.Windows.Forms.Label();
            this.btMissing = new System.Windows.Forms.Button();
            this.btRestoreColors = new System.Windows.Forms.Button();
            this.previewPanel = new System.Windows.Forms.Panel();
            this.lMovedTransparency = new System.Windows.Forms.Label();
            this.tbMovedTransparency = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.tbTransparency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbMovedTransparency)).BeginInit();
            this.SuspendLayout();
            // 
            // btModified
            // 
            this.btModified.BackColor = System.Drawing.Color.White;
            this.btModified.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btModified.Location = new System.Drawing.Point(115, 3);
            this.btModified.Name = "btModified";
            this.btModified.Size = new System.Drawing.Size(42, 20);
            this.btModified.TabIndex = 1;
            this.btModified.UseVisualStyleBackColor = false;
            this.btModified.Click += new System.EventHandler((object e, EventArgs a) =>
				{
					compareOptions.ModifiedColor = ChooseColor(btModified, compareOptions.ModifiedColor);
					UpdateVisuals();
				});
            this.btModified.Paint += new PaintEventHandler(btRecentColor_Paint);
            // 
            // lModifiedColor
            // 
            this.lModifiedColor.AutoSize = true;
            this.lModifiedColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lModifiedColor.Location = new System.Drawing.Point(3, 5);
            this.lModifiedColor.Name = "lModifiedColor";
            this.lModifiedColor.Size = new System.Drawing.Size(83, 13);
            this.lModifiedColor.TabIndex = 0;
            this.lModifiedColor.Text = "&Modified object";
            // 
            // tbTransparency
            // 
            this.tbTransparency.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.tbTransparency.Location = new System.Drawing.Point(319, 32);
            this.tbTransparency.Maximum = new decimal(new int[] {
            130,
            0,
            0,
            0});
            this.tbTransparency.Name = "tbTransparency";
            this.tbTransparency.Size = new System.Drawing.Size(44, 21);
            this.tbTransparency.TabIndex = 14;
            this.tbTransparency.Value = new decimal(new int[] {
            128,
            0,
            0,
            0});
            this.tbTransparency.ValueChanged += new System.EventHandler(this.tbTransparency_ValueChanged);
            // 
            // lTransparency
            // 
            this.lTransparency.AutoSize = true;
            this.lTransparency.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lTransparency.Location = new System.Drawing.Point(187, 34);
            this.lTransparency.Name = "lTransparency";
            this.lTransparency.Size = new System.Drawing.Size(78, 13);
            this.lTransparency.TabIndex = 13;
            this.lTransparency.Text = "Re&gular transparency";
            // 
            // lMissingColor
            // 
            this.lMissingColor.AutoSize = true;
            this.lMissingColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lMissingColor.Location = new System.Drawing.Point(3, 34);
            this.lMissingColor.Name = "lMissingColor";
            this.lMissingColor.Size = new System.Drawing.Size(84, 13);
            this.lMissingColor.TabIndex = 2;
            this.lMissingColor.Text = "Dele&ted object";
            // 
            // btNew
            // 
            this.btNew.BackColor = System.Drawing.Color.White;
            this.btNew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btNew.Location = new System.Drawing.Point(115, 32);
            this.btNew.Name = "btNew";
            this.btNew.Size = new System.Drawing.Size(42, 20);
            this.btNew.TabIndex = 3;
            this.btNew.UseVisualStyleBackColor = false;
            this.btNew.Click += new System.EventHandler((object e, EventArgs a) =>
				{
					compareOptions.NewColor = ChooseColor(btNew, compareOptions.NewColor);
					UpdateVisuals();
				});
            this.btNew.Paint += new System.Windows.Forms.PaintEventHandler(this.btRecentColor_Paint);
            // 
            // lNewColor
            // 
            this.lNewColor.AutoSize = true;
            this.lNewColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lNewColor.Location = new System.Drawing.Point(3, 63);
            this.lNewColor.Name = "lNewColor";
            this.lNewColor.Size = new System.Drawing.Size(77, 13);
            this.lNewColor.TabIndex = 4;
            this.lNewColor.Text = "&New object";
            // 
            // btMissing
            // 
            this.btMissing.BackColor = System.Drawing.Color.White;
            this.btMissing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btMissing.Location = new System.Drawing.Point(115, 61);
            this.btMissing.Name = "btMissing";
            this.btMissing.Size = new System.Drawing.Size(42, 20);
            this.btMissing.TabIndex = 5;
            this.btMissing.UseVisualStyleBackColor = false;
            this.btMissing.Click += new System.EventHandler((object e, EventArgs a) =>
				{
					compareOptions.MissingColor = ChooseColor(btMissing, compareOptions.MissingColor);
					UpdateVisuals();
				});
            this.btMissing.Paint += new System.Windows.Forms.PaintEventHandler(this.btRecentColor_Paint);
            // 
            // btRestoreColors
            // 
            this.btRestoreColors.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btRestoreColors.Location = new System.Drawing.Point(279, 59);
            this.btRestoreColors.Name = "btRestoreColors";
            this.btRestoreColors.Size = new System.Drawing.Size(85, 23);
            this.btRestoreColors.TabIndex = 17;
            this.btRestoreColors.Text = "R&estore defaults";
            this.btRestoreColors.UseVisualStyleBackColor = true;
            this.btRestoreColors.Click += new System.EventHandler(this.btRestoreColors_Click);
            // 
            // previewPanel
            // 
            this.previewPanel.Location = new System.Drawing.Point(4, 99);
            this.previewPanel.Name = "previewPanel";
            this.previewPanel.Size = new System.Drawing.Size(398, 133);
            this.previewPanel.TabIndex = 18;
            // 
            // lMovedTransparency
            // 
            this.lMovedTransparency.AutoSize = true;
            this.lMovedTransparency.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lMovedTransparency.Location = new System.Drawing.Point(187, 5);
            this.lMovedTransparency.Name = "lMovedTransparency";
            this.lMovedTransparency.Size = new System.Drawing.Size(129, 13);
            this.lMovedTransparency.TabIndex = 11;
            this.lMovedTransparency.Text = "M&oved object transparency";
            // 
            // tbMovedTransparency
            // 
            this.tbMovedTransparency.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.tbMovedTransparency.Location = new System.Drawing.Point(319, 3);
            this.tbMovedTransparency.Maximum = new decimal(new int[] {
            130,
            0,
            0,
            0});
            this.tbMovedTransparency.Name = "tbMovedTransparency";
            this.tbMovedTransparency.Size = new System.Drawing.Size(44, 21);
            this.tbMovedTransparency.TabIndex = 12;
            this.tbMovedTransparency.Value = new decimal(new int[] {
            128,
            0,
            0,
            0});
            this.tbMovedTransparency.ValueChanged += new System.EventHandler((object e, EventArgs a) =>
				{
					compareOptions.MovedColor = Color.FromArgb(MovedTransparency, compareOptions.MovedColor);
					UpdateVisuals();
				});
            // 
            // ColorsPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lModifiedColor);
            this.Controls.Add(this.btModified);
            this.Controls.Add(this.lMissingColor);
            this.Controls.Add(this.btNew);
            this.Controls.Add(this.lNewColor);
            this.Controls.Add(this.btMissing);
            this.Controls.Add(this.lMovedTransparency);
            this.Controls.Add(this.tbMovedTransparency);
            this.Controls.Add(this.lTransparency);
            this.Controls.Add(this.tbTransparency);
            this.Controls.Add(this.btRestoreColors);
            this.Controls.Add(this.previewPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "ColorsPageControl";
            this.Size = new System.Drawing.Size(458, 290);
            this.Load += new System.EventHandler((object e, EventArgs a) =>
				{
					if (previewControl == null)
					{
						previewControl = new ColorPreviewPanel(this);
						previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
						previewControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						previewPanel.Controls.Add(previewControl);
					}
				});
            ((System.ComponentModel.ISupportInitialize)(this.tbTransparency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbMovedTransparency)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        private Button btModified;
        private Label lModifiedColor;
        private Button btRestoreColors;
        private Label lTransparency;
        private NumericUpDown tbTransparency;
        private Label lMissingColor;
        private Button btMissing;
        private Label lNewColor;
        private Button btNew;
        private System.Windows.Forms.Panel previewPanel;
        private Label lMovedTransparency;
        private NumericUpDown tbMovedTransparency;
        #endregion

		/// <summary>
		/// A ColorDialog whose window is moved to a screen point given to SetPosition before
		/// ShowDialog.
		/// </summary>
		private sealed class PositionedColorDialog : ColorDialog
		{
			Point pt;
			public PositionedColorDialog()
			{
			}

			public Point GetPosition()
			{
				return pt;
			}

			public void SetPosition(Point p)
			{
				this.pt = p;
			}

			protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
			{
				IntPtr res = base.HookProc(hWnd, msg, wparam, lparam);
				// After the base hook runs, WM_INITDIALOG moves the dialog to the stored point;
				// SWP_NOSIZE keeps its size, so the zero width and height are ignored.
				if (msg == UnsafeNativeMethods.WM_INITDIALOG)
				{
					UnsafeNativeMethods.SetWindowPos(hWnd, IntPtr.Zero, this.GetPosition().X, this.GetPosition().Y, 0, 0, UnsafeNativeMethods.SWP_NOSIZE);
				}
				return res;
			}
		}

    #region ColorPreviewPanel class

    private sealed class ColorPreviewPanel: Panel
    {
		/// <summary>
		/// Back-reference used to read the owner's private compareOptions at paint time, so every
		/// repaint shows the latest edits.
		/// </summary>
		private readonly ColorsPageControl compareOptionsPage;

        public ColorPreviewPanel(ColorsPageControl compareOptionsPage)
        {
            this.compareOptionsPage = compareOptionsPage;
            // Double-buffered user painting, with all painting done in WM_PAINT, lets OnPaint
            // redraw the whole panel on each invalidation without flicker.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);

            this.UpdateStyles();
        }

        /// <summary>
        /// Hides Control.BackColor with the document background taken from a ColorProvider, which
        /// is resolved on each read. SystemColors.ButtonFace is used when no provider is
        /// registered.
        /// </summary>
        private Color BackColor
        {
            get
            {
				ColorProvider colorProvider = ((IocContainer)GlobalServices.ServiceProvider).TryResolve<ColorProvider>(); 
				if (colorProvider == null)
                    return SystemColors.ButtonFace;
                else
                    return colorProvider.GetDocumentBackgroundColor();
            }
        }

        /// <summary>
        /// Loaded from the embedded resource on first use and cached until Dispose; MakeTransparent
        /// lets the background fill show through the image.
        /// </summary>
        private Bitmap PreviewBitmap
        {
            get
            {
				if (previewBitmap == null)
				{
					previewBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.CodeCompare.Resources.ColorPreview2.gif"));
					previewBitmap.MakeTransparent();
				}
				return previewBitmap; 
            }
        }

		/// <summary>
		/// Returns a new bitmap of the same size in which each pixel's HSL luminosity becomes 1.25
		/// minus the original, so light pixels turn dark: 0.9 becomes 0.35. The loop named y walks
		/// columns and x walks rows, and both pixel calls take them in that order.
		/// </summary>
		Bitmap InvertPreviewBitmap(Bitmap srcPreviewBitmap)
		{
			var bmp = new Bitmap(srcPreviewBitmap.Width, srcPreviewBitmap.Height);
			for (int y = 0; y < srcPreviewBitmap.Width; y++)
			{
				for (int x = 0; x < srcPreviewBitmap.Height; x++)
				{
					var color = srcPreviewBitmap.GetPixel(y, x);
					var hsl = new HslColor(color);
					hsl.Luminosity = 1.25f - hsl.Luminosity;
					bmp.SetPixel(y, x, hsl.ToColor());
				}
			}
			return bmp; 
		}

		private Bitmap GetInvertedPreviewBitmap()
		{
			// Built once and cached, because reading and writing every pixel is costly to repeat
			// on each paint.
			if (invertedPreviewBitmap == null)
				invertedPreviewBitmap = InvertPreviewBitmap(PreviewBitmap);
			return invertedPreviewBitmap;
		}

        private Pen BorderPen
        {
            get
            {
				// Created lazily and cached; it uses the light theme border color even when the
				// inverted image is drawn.
				if (borderPen == null)
					borderPen = new Pen(DefaultColors.LightThemeBlockBorderColor);
				return borderPen; 
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

			if (e.Graphics == null)
                return;

			// Fills the whole client area first, so nothing outside the centered image keeps old
			// pixels.
			e.Graphics.FillRectangle(new SolidBrush(BackColor), new Rectangle(new Point(0, 0), this.Size));
            DrawImageandBackgr(e.Graphics);
        }

		Bitmap previewBitmap;
		Bitmap invertedPreviewBitmap;
		Pen borderPen;
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The cached GDI objects are released and set to null, so a second Dispose skips them.
            if (disposing)
			{
				if (borderPen != null)
				{
					borderPen.Dispose();
					borderPen = null;
				}
                if (previewBitmap != null)
                {
                    previewBitmap.Dispose();
					previewBitmap = null;
                }
				if (invertedPreviewBitmap != null)
				{
					invertedPreviewBitmap.Dispose();
					invertedPreviewBitmap = null;
				}
			}
        }

        private void DrawImageandBackgr(Graphics g)
        {
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// A dark background selects the inverted image.
			Bitmap b = Devart.Shell.Compare.ColorProvider.IsDarkColor(BackColor) ? GetInvertedPreviewBitmap() : PreviewBitmap; 
			// Centers the image; in a 398-pixel-wide panel, a 300-pixel-wide image starts at x 49.
			Rectangle previewRect = new Rectangle(Width / 2 - b.Width / 2, Height / 2 - b.Height / 2, b.Width, b.Height);
			g.DrawImage(b, previewRect);
            // Overlay offsets are measured from the image's top-left corner: the left column
            // starts at 0 and the right column at 160 + 22 - 5 = 177.
            DrawModifiedRect(g, previewRect);
            DrawMissingRect(g, previewRect);
            DrawModifiedNewRect(g, previewRect);
            DrawMovedRect(g, previewRect, 51, 66);
            DrawMovedRect(g, previewRect, 81, 81);
			DrawMovedRect3(g, previewRect);
        }

        private void DrawModifiedRect(Graphics g, Rectangle previewRect)
        {
            SolidBrush brush = new SolidBrush(compareOptionsPage.compareOptions.ModifiedColor);
            // Draws a 35x14 block at offset (281, 22), filled with ModifiedColor.
            int x = previewRect.Left + 281;
            int y = previewRect.Top + 22;
            g.FillRectangle(brush, x, y, 35, 14);
            brush.Dispose();
        }

        private void DrawMissingRect(Graphics g, Rectangle previewRect)
        {
            SolidBrush brush = new SolidBrush(compareOptionsPage.compareOptions.MissingColor);
            // Fills the left block at row 6 with MissingColor. The lines draw an edge from x 177
            // to 342 along row 6 and a slant from the block's right side at row 13 up to x 177.
            Rectangle missingRect = new Rectangle(previewRect.Left, previewRect.Top + 6, 165, 15);
            g.FillRectangle(brush, missingRect);
            g.DrawLine(BorderPen, new Point(previewRect.Left + 160 + 22 - 5, previewRect.Top + 6), new Point(previewRect.Left + 320 + 22, previewRect.Top + 6));
            g.DrawLine(BorderPen, new Point(missingRect.Right, missingRect.Top + 7), new Point(previewRect.Left + 160 + 22 - 5, previewRect.Top + 6));
            brush.Dispose();
        }

        private void DrawModifiedNewRect(Graphics g, Rectangle previewRect)
        {
            SolidBrush brushModified = new SolidBrush(compareOptionsPage.compareOptions.ModifiedColor);
            // Draws outlines only: a left box at row 36 and a right box at row 21, joined middle
            // to middle.
            Rectangle modifiedRect = new Rectangle(previewRect.Left, previewRect.Top + 36, 165, 15);
            Rectangle newRect = new Rectangle(previewRect.Left + 160 + 22 - 5, previewRect.Top + 21, 165, 15);
            g.DrawRectangle(BorderPen, modifiedRect);
            g.DrawRectangle(BorderPen, newRect);
            g.DrawLine(BorderPen, new Point(modifiedRect.Right, modifiedRect.Top + 7), new Point(newRect.Left, newRect.Top + 7));
            brushModified.Dispose();
        }

        /// <summary>
        /// Fills a right-column block at row top with NewColor and draws a connector along row top2
        /// from the left edge to x 165, then to one pixel left of the block at row top + 7. For
        /// example, top 51 and top2 66 run from row 66 to row 58.
        /// </summary>
        private void DrawMovedRect(Graphics g, Rectangle previewRect, int top, int top2)
        {
            SolidBrush brush = new SolidBrush(compareOptionsPage.compareOptions.NewColor);
            Rectangle rect = new Rectangle(previewRect.Left + 160 + 22 - 5, previewRect.Top + top, 165, 15);
            g.FillRectangle(brush, rect);
            g.DrawLine(BorderPen, new Point(previewRect.Left, previewRect.Top + top2), new Point(previewRect.Left + 160 + 5, previewRect.Top + top2));
            g.DrawLine(BorderPen, new Point(previewRect.Left + 160 + 5, previewRect.Top + top2), new Point(rect.Left - 1, rect.Top + 7));
            brush.Dispose();
        }

        private void DrawMovedRect3(Graphics g, Rectangle previewRect)
        {
            SolidBrush brush = new SolidBrush(compareOptionsPage.compareOptions.MovedColor);
            // Draws a left-column block at row 81, 160 pixels wide, filled with MovedColor.
            Rectangle rect = new Rectangle(previewRect.Left, previewRect.Top + 81, 160, 15);
            g.FillRectangle(brush, rect);
            brush.Dispose();
        }
    }

    #endregion
    }
}
