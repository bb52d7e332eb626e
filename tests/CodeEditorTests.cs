using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.CodeEditor;
using Devart.Shell;
using Devart.Shell.Studio;
using Xunit;

public class CodeEditorTests : IDisposable
{
    readonly string file = Path.Combine(Path.GetTempPath(), "ce-" + Guid.NewGuid().ToString("N") + ".txt");

    public void Dispose()
    {
        ServiceManager.Clear();
        File.Delete(file);
        File.Delete(file + ".copy");
    }

    // The shell's Open loads the file through the code editor's factory; Save writes the edited
    // text back with the file's encoding (UTF-16 with its mark) and its line ends (\r\n). A copy
    // saved first leaves the document as it was, and a parent with no window yet is left alone.
    [Fact]
    public void EditedFileIsSavedWithItsEncodingAndLineEnds()
    {
        File.WriteAllText(file, "one\r\ntwo", Encoding.Unicode);
        using (var form = new Form())
        {
            var tabs = new TabControl();
            form.Controls.Add(tabs);
            var windows = new WindowService(form, tabs);
            var documents = new DocumentService(windows);
            ServiceManager.AddService(typeof(IWindowService), windows);
            ServiceManager.AddService(typeof(IDocumentService), documents);
            ServiceManager.AddService(typeof(ITextEditorService), new TextEditorService());
            ServiceManager.AddService(typeof(IUIContextsService), new UIContextsService(new CommandBarService()));
            documents.RegisterDocumentFactory(typeof(CodeEditorDocumentFactory).GUID, new CodeEditorDocumentFactory());

            var document = (CodeEditorDocument)documents.OpenDocument(file, typeof(CodeEditorDocumentFactory).GUID, false);
            var editor = (CodeEditor)document.Views[0].Control;
            Assert.Equal("two", editor.Text.Split('\n')[1]);
            document.ParentDocument = new WindowTests.Doc("parent");
            editor.Text = "zero" + SyntaxEdit.DefaultEOL + editor.Text;
            document.Save(file + ".copy", 0, true);
            Assert.Equal(file, document.FileName);
            document.Save();

            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("zero\r\none\r\ntwo")), File.ReadAllBytes(file));
            Assert.True(documents.CloseDocument(document, SaveOptions.NoPrompt));
        }
    }
}
