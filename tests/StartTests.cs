using System.Linq;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Shell;
using Devart.Shell.Studio;
using Xunit;

public class StartTests
{
    class Shell : StudioShell
    {
        public Shell(StudioInitParameters parameters) : base(parameters) { }
    }

    [Fact]
    public void ShellBuildsItsCommandsMenusAndToolbarsFromSetupUI()
    {
        var shell = new Shell(new StudioInitParameters("test", new CodeCompareModule()));
        shell.Initialize();
        using (Form form = shell.MainForm)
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

            // The comparison bars follow their UI context.
            Assert.False(compareMenu.Available);
            Assert.False(ServiceManager.CommandBars.FindBar(CodeCompareIDs.CodeCompareToolbar).Visible);
            ServiceManager.UIContexts.SetUIContextActive(CommandGroups.GetActivationGroup(), true);
            Assert.True(compareMenu.Available);
            Assert.True(ServiceManager.CommandBars.FindBar(CodeCompareIDs.CodeCompareToolbar).Visible);
            ServiceManager.UIContexts.SetUIContextActive(CommandGroups.GetActivationGroup(), false);
        }
    }
}
