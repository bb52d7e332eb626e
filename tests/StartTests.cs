using System.Linq;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Shell;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Xunit;

// The start test swaps process-wide services, and WinForms wants one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void ShellBuildsItsCommandsMenusAndToolbarsFromSetupUI()
    {
        // The start registers process-wide services; other tests keep theirs.
        IocServiceProvider globalServices = GlobalServices.ServiceProvider;
        IProductInfo productInfo = GlobalServices.ProductInfo;
        GlobalServices.ServiceProvider = new IocServiceProvider();
        var shell = new CodeCompareShell(new StudioInitParameters("test", new CodeCompareModule()));
        shell.Initialize();
        try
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

            // No licence exists, so a licensed feature is refused.
            Assert.False(GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.StructureComparison));
        }
        finally
        {
            shell.MainForm.Dispose();
            ServiceManager.Clear();
            GlobalServices.ServiceProvider = globalServices;
            GlobalServices.ProductInfo = productInfo;
        }
    }
}
