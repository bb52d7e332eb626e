using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The path box above a compare pane: a marker picture, the path (or the title of an unsaved
	/// text), a browse button, and room for warnings. Enter or the file dialog hands the chosen
	/// path to the PathChoosing callback; a rejected path is put back. Paths used before are
	/// suggested while typing when suggestHistory is set.
	/// </summary>
	public class BrowseControl : UserControl
	{
		/// <summary>The file dialogs' filters; the text and all-files filters come last.</summary>
		public static readonly string[] FileExtensions = { "Text files (*.txt)|*.txt", "All files (*.*)|*.*" };

		private readonly IocServiceProvider serviceProvider;
		private readonly BrowseControlMode mode;
		private readonly int index;
		private readonly PathChoosing pathChoosing;
		private readonly HintablePictureBox markingPicture = new HintablePictureBox();
		private readonly TextBox pathBox = new TextBox();
		private readonly Button browseButton = new Button();
		private readonly Panel notificationPanel = new Panel();
		private readonly ToolTip toolTip = new ToolTip();
		private string initialPath = string.Empty;
		private string title = string.Empty;
		private bool settingText;

		public BrowseControl(IocServiceProvider serviceProvider, BrowseControlMode mode, int index, bool suggestHistory, PathChoosing pathChoosing, Parameters parameters)
		{
			this.serviceProvider = serviceProvider;
			this.mode = mode;
			this.index = index;
			this.pathChoosing = pathChoosing;
			this.Height = 26;
			this.Padding = new Padding(2);

			this.markingPicture.Dock = DockStyle.Left;
			this.markingPicture.Width = 40;
			this.markingPicture.SizeMode = PictureBoxSizeMode.CenterImage;
			this.markingPicture.Visible = false;

			this.browseButton.Text = "...";
			this.browseButton.Dock = DockStyle.Right;
			this.browseButton.Width = 28;
			this.browseButton.Visible = parameters == null || parameters.ShowBrowseButton;
			this.browseButton.Click += delegate { OpenDialog(); };

			this.notificationPanel.Dock = DockStyle.Right;
			this.notificationPanel.AutoSize = true;
			this.notificationPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			this.pathBox.Dock = DockStyle.Fill;
			this.pathBox.AutoCompleteMode = suggestHistory ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
			this.pathBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			this.pathBox.KeyDown += PathBox_KeyDown;
			this.pathBox.GotFocus += PathBox_GotFocus;
			this.pathBox.LostFocus += delegate { ShowText(); };

			this.Controls.Add(this.pathBox);
			this.Controls.Add(this.notificationPanel);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.markingPicture);
		}

		public event EventHandler Activated;

		public event OperationFailedHandler OperationFailed;

		public event TabEventHandler TabPressed;

		public HintablePictureBox MarkingPicture
		{
			get { return this.markingPicture; }
		}

		public Panel NotificationPanel
		{
			get { return this.notificationPanel; }
		}

		/// <summary>The path the pane shows; setting it drops any edit of the box.</summary>
		public string InitialPath
		{
			get { return this.initialPath; }
			set
			{
				this.initialPath = value ?? string.Empty;
				ShowText();
			}
		}

		/// <summary>Shown instead of the path while the box has no focus (for unsaved texts).</summary>
		public string Title
		{
			get { return this.title; }
			set
			{
				this.title = value ?? string.Empty;
				ShowText();
			}
		}

		public string CurrentPath
		{
			get { return this.pathBox.Text; }
		}

		/// <summary>True when the box holds a path other than the one shown by the pane.</summary>
		public bool IsChanged
		{
			get { return this.pathBox.Focused && this.pathBox.Text != this.initialPath; }
		}

		public bool IsActive
		{
			get { return this.pathBox.Focused; }
		}

		public void Activate()
		{
			this.pathBox.Focus();
			this.pathBox.SelectAll();
		}

		public void SetupTooltip(string text)
		{
			this.toolTip.SetToolTip(this.pathBox, text);
		}

		/// <summary>Lets the user pick a file (or folder) and hands it on.</summary>
		public void OpenDialog()
		{
			string path = null;
			if (this.mode == BrowseControlMode.FolderDialog)
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog())
				{
					dialog.SelectedPath = this.initialPath;
					if (dialog.ShowDialog(this) == DialogResult.OK)
						path = dialog.SelectedPath;
				}
			}
			else
			{
				using (OpenFileDialog dialog = new OpenFileDialog())
				{
					dialog.CheckFileExists = false;
					if (this.initialPath.Length > 0)
					{
						dialog.InitialDirectory = Path.GetDirectoryName(this.initialPath);
						dialog.FileName = Path.GetFileName(this.initialPath);
					}
					if (dialog.ShowDialog(this) == DialogResult.OK)
						path = dialog.FileName;
				}
			}
			if (path != null)
				Choose(path);
		}

		private void PathBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = e.SuppressKeyPress = true;
				Choose(this.pathBox.Text.Trim());
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.Handled = e.SuppressKeyPress = true;
				ShowText();
			}
			else if (e.KeyCode == Keys.Tab && this.TabPressed != null)
			{
				e.Handled = e.SuppressKeyPress = true;
				this.TabPressed(this, new TabEventArgs(!e.Shift));
			}
		}

		private void PathBox_GotFocus(object sender, EventArgs e)
		{
			this.settingText = true;
			this.pathBox.Text = this.initialPath;
			this.settingText = false;
			this.pathBox.AutoCompleteCustomSource.Clear();
			this.pathBox.AutoCompleteCustomSource.AddRange(PathHistoryStore.GetFiles(this.index).Items);
			if (this.Activated != null)
				this.Activated(this, EventArgs.Empty);
		}

		private void Choose(string path)
		{
			bool accepted = false;
			try
			{
				accepted = this.pathChoosing == null || this.pathChoosing(this, path);
			}
			catch (Exception ex)
			{
				OperationFailedEventArgs args = new OperationFailedEventArgs(ex);
				if (this.OperationFailed != null)
					this.OperationFailed(this, args);
				if (!args.Handled)
					throw;
			}
			if (!accepted)
				ShowText();
		}

		private void ShowText()
		{
			if (this.settingText)
				return;
			this.pathBox.Text = this.title.Length > 0 && !this.pathBox.Focused ? this.title : this.initialPath;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.toolTip.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>How the path boxes of a comparison look.</summary>
		public sealed class Parameters
		{
			private static readonly Parameters defaultParameters = new Parameters(true);

			public Parameters(bool showBrowseButton)
			{
				this.ShowBrowseButton = showBrowseButton;
			}

			public static Parameters Default
			{
				get { return defaultParameters; }
			}

			public bool ShowBrowseButton { get; private set; }
		}
	}
}
