using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Shell;
using Devart.Shell.TextEditor;

namespace Devart.FileCompare
{
	/// <summary>
	/// The editor of a pane in the app: the text of a file, read with its encoding and line ends
	/// and written back the same way on Save; a text with no file asks for a name.
	/// </summary>
	public class FileTextEditor : PaneTextEditor, ISyntaxEditor, ISavableEditor, IWarningProvider
	{
		private readonly WarningCollection warnings = new WarningCollection();
		private string fileName;
		private Encoding encoding = new UTF8Encoding(false);
		private LanguageTypes languageType = LanguageTypes.Text;

		public FileTextEditor(string fileName)
		{
			this.fileName = fileName;
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				string text;
				using (StreamReader reader = new StreamReader(fileName, this.encoding, true))
				{
					text = reader.ReadToEnd();
					this.encoding = reader.CurrentEncoding;
				}
				if (text.IndexOf("\r\n", StringComparison.Ordinal) < 0 && text.IndexOf('\n') >= 0)
					this.EditControl.EndOfLine = "\n";
				this.Text = text;
			}
			this.Modified = false;
		}

		public event EventHandler Saved;

		public string FileName
		{
			get { return this.fileName; }
		}

		public LanguageTypes LanguageType
		{
			get { return this.languageType; }
			set { this.languageType = value; }
		}

		public WarningCollection GetWarnings()
		{
			return this.warnings;
		}

		/// <summary>Writes the text to its file (asking for a name first when it has none or saveAs is set).</summary>
		public bool Save(bool saveAs)
		{
			string target = this.fileName;
			if (saveAs || string.IsNullOrEmpty(target))
			{
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					if (!string.IsNullOrEmpty(target))
						dialog.FileName = target;
					if (dialog.ShowDialog() != DialogResult.OK)
						return false;
					target = dialog.FileName;
				}
			}
			File.WriteAllText(target, this.Text, this.encoding);
			this.fileName = target;
			this.Modified = false;
			EventHandler handler = this.Saved;
			if (handler != null)
				handler(this, EventArgs.Empty);
			return true;
		}
	}
}
