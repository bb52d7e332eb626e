namespace Devart.CodeEditor
{
	using System;
	using System.Windows.Forms;

	using Devart.Shell;

	/// <summary>
	/// The code editor shown by a code document: hosts the editor control and shows the caret
	/// position on the status bar.
	/// </summary>
	public class CodeEditor : UserControl
	{
		private readonly Devart.Shell.ISyntaxEditor editor;

		public CodeEditor(Devart.Shell.ISyntaxEditor editor)
		{
			this.editor = editor;
			this.UseStatusBar = true;
			Control control = editor.DragDropTarget as Control;
			if (control != null)
			{
				control.Dock = DockStyle.Fill;
				this.Controls.Add(control);
			}
		}

		public event TextChangedEventHandler TextChanged
		{
			add { this.editor.TextChanged += value; }
			remove { this.editor.TextChanged -= value; }
		}

		public event EventHandler CaretPositionChanged
		{
			add { this.editor.CaretPositionChanged += value; }
			remove { this.editor.CaretPositionChanged -= value; }
		}

		/// <summary>The editor control (a CustomSyntaxEdit).</summary>
		public object DragDropTarget
		{
			get { return this.editor.DragDropTarget; }
		}

		/// <summary>The document the editor shows.</summary>
		public IDocument Document { get; set; }

		public override string Text
		{
			get { return this.editor.Text; }
			set { this.editor.Text = value; }
		}

		public bool Modified
		{
			get { return this.editor.Modified; }
			set { this.editor.Modified = value; }
		}

		public object UndoManager
		{
			get { return this.editor.UndoManager; }
		}

		public bool UseStatusBar { get; set; }

		public System.Drawing.Rectangle Selection
		{
			get { return this.editor.Selection; }
			set { this.editor.Selection = value; }
		}

		public int GetLineLength(int lineIndex)
		{
			return this.editor.GetLineLength(lineIndex);
		}

		public void ResetSelection()
		{
			this.editor.ResetSelection();
		}

		public void SetProperty(string propertyName, object value)
		{
			this.editor.SetProperty(propertyName, value);
		}

		/// <summary>Shows the caret's line and column on the status bar.</summary>
		public void SetInfo()
		{
			IStatusBarService statusBar = ServiceManager.TryGetService<IStatusBarService>();
			if (this.UseStatusBar && statusBar != null)
				statusBar.SetText(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Ln {0}, Col {1}", this.editor.CaretPosition.Y + 1, this.editor.CaretPosition.X + 1));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.editor.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// ID of the editor's context menu group.
		/// </summary>
		public const string MenuGroup = "CodeEditor.MenuGroup";
	}
}
