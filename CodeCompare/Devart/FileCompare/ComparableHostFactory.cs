using System;
using System.IO;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Makes the editor of a pane in the app: the file's text in a FileTextEditor, in the language
	/// its extension (or chosen language) gives; a file that cannot be read gets a stub editor
	/// with the can't-open warning.
	/// </summary>
	public sealed class ComparableHostFactory : IComparableHostFactory
	{
		public IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit compareUnit)
		{
			FileCompareControl control = serviceProvider as FileCompareControl;
			ITextEditorEx editor;
			try
			{
				FileTextEditor fileEditor = new FileTextEditor(compareUnit.ComparedFile.File);
				fileEditor.LanguageType = LanguageCatalog.DetectLanguage(compareUnit.ComparedFile);
				if (control != null)
					fileEditor.EditControl.TabPressed += delegate(object sender, Devart.Shell.HandledParamEventArgs<bool> e)
					{
						if (GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().CycleInputFocusByTab && fileEditor.SelectedText.Length == 0)
							e.Handled = e.Param ? control.ActionService.ExecuteAction<ActivateNextAction>() : control.ActionService.ExecuteAction<ActivatePreviousAction>();
					};
				editor = fileEditor;
			}
			catch (Exception ex)
			{
				if (!(ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is ArgumentException))
					throw;
				editor = new WarningTextEditor(null);
			}
			StudioDragDropService dragDrop = control != null ? control.GetService<StudioDragDropService>() : null;
			if (dragDrop != null && editor.Control != null)
				dragDrop.RegisterTarget(editor.Control, control, compareUnit);
			return new Host(editor);
		}

		/// <summary>Places the pane's editor control into the pane.</summary>
		private sealed class Host : IComparableHost
		{
			private readonly ITextEditorEx editor;

			public Host(ITextEditorEx editor)
			{
				this.editor = editor;
			}

			public ITextEditorEx GetEditor()
			{
				return this.editor;
			}

			public void SetParent(IServiceProvider serviceProvider, Control parent)
			{
				Control control = this.editor.Control;
				if (control == null)
					return;
				control.Dock = DockStyle.Fill;
				control.Parent = parent;
			}

			public void Dispose()
			{
				this.editor.Dispose();
			}
		}
	}
}
