using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Shell;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using Xunit;

// The start test swaps process-wide services, and WinForms wants one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // A document that handles one file comparison command.
    class CompareDocument : Document, ICommandTarget
    {
        readonly CommandTargetHelper handlers = new CommandTargetHelper();

        public CompareDocument() : base(null, null, "doc")
        {
            handlers.RegisterCommandHandlers(CodeCompareIDs.NextChangeCmd, CommandGroups.GetFileCompareGroup(), null, (ICommand c, ref CommandStatus s, object p) => c.Enabled = true);
        }

        public string ShortcutContext => string.Empty;
        public void RegisterCommandHandlers(string name, string group, CommandHandler invoke, CommandHandler update) => handlers.RegisterCommandHandlers(name, group, invoke, update);
        public CommandStatus UpdateCommand(ICommand command, object parameter) => handlers.UpdateCommand(command, parameter);
        public CommandStatus InvokeCommand(ICommand command, object parameter) => handlers.InvokeCommand(command, parameter);
    }

    class Factory : IDocumentFactory
    {
        public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node) => new CompareDocument();
        public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node, bool isCollection) => new CompareDocument();
        public bool IsDocumentViewSupported(string moniker, string view) => true;
    }

    // Starts the app's shell as the program does and runs the test body in it. Then the root
    // services are the test's again; the product info and the shared options stay the app's, as
    // after a start (the shared file options keep the app's licence checker, which reads it).
    internal static void RunInShell(Action<CodeCompareShell> body)
    {
        IocServiceProvider globalServices = GlobalServices.ServiceProvider;
        GlobalServices.ServiceProvider = new IocServiceProvider();
        var shell = new CodeCompareShell(new StudioInitParameters("test", new CodeCompareModule()));
        shell.Initialize();
        try
        {
            body(shell);
        }
        finally
        {
            shell.MainForm.Dispose();
            ServiceManager.Clear();
            GlobalServices.ServiceProvider = globalServices;
        }
    }

    [Fact]
    public void ShellBuildsItsCommandsMenusAndToolbarsFromSetupUI()
    {
        RunInShell(shell =>
        {
            ICommand newCompare = ServiceManager.Commands.FindCommand(CodeCompareIDs.NewFileCompareCmd, CommandGroups.GetTextCompareGroup());
            Assert.Equal(CodeCompareSR.NewFileCompareCmdText, newCompare.Text);

            var toolbars = shell.MainForm.Toolbars.ToList();
            Assert.Equal(new[] { CodeCompareSR.ToolbarStandard, CodeCompareSR.ToolbarCodeCompare, CodeCompareSR.ToolbarFolderCompare, CodeCompareSR.ToolbarLayout, CodeCompareSR.ToolbarCodeMerge }, toolbars.Select(t => t.Text));
            Assert.Contains(toolbars[0].Items.Cast<ToolStripItem>(), i => i.Text == newCompare.Text);

            var menus = shell.MainForm.Menu.Items.Cast<ToolStripMenuItem>().ToList();
            ToolStripMenuItem compareMenu = menus.First(m => m.Text == CodeCompareSR.CompareBar_DisplayName);
            Assert.Equal("&File", menus[0].Text);
            Assert.Equal("&Help", menus.Last().Text);

            // The comparison bars follow their UI context, active while the active document
            // handles commands of its group.
            Assert.False(compareMenu.Available);
            Assert.False(ServiceManager.CommandBars.FindBar(CodeCompareIDs.CodeCompareToolbar).Visible);
            Guid factory = Guid.NewGuid();
            ServiceManager.Documents.RegisterDocumentFactory(factory, new Factory());
            IDocument document = ServiceManager.Documents.OpenDocument("doc", factory, true);
            Assert.Same(document, ServiceManager.Documents.ActiveDocument);
            Assert.True(compareMenu.Available);
            Assert.True(ServiceManager.CommandBars.FindBar(CodeCompareIDs.CodeCompareToolbar).Visible);
            Assert.False(ServiceManager.CommandBars.FindBar(CodeCompareIDs.FolderCompareToolbar).Visible);
            Assert.True(ServiceManager.Documents.CloseDocument(document, SaveOptions.NoPrompt));
            Assert.False(compareMenu.Available);

            // No licence exists, so a licensed feature is refused.
            Assert.False(GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.StructureComparison));
        });
    }
}
