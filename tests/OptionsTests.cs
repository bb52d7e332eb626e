using System;
using System.Drawing;
using System.IO;
using Devart.Common;
using Devart.FolderCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Xunit;

public class OptionsTests
{
    // The app's option groups and the shared options the pages write are saved to the options
    // file and read back, as their own types, by the option service of the next start.
    [Fact]
    public void OptionValuesSurviveARestartOfTheOptionService()
    {
        string folder = Path.Combine(Path.GetTempPath(), "options-tests-" + Guid.NewGuid().ToString("N"));
        string path = Path.Combine(folder, "Options.txt");
        var shell = new CodeCompareShell(new StudioInitParameters("test"));
        var storage = new OptionsStorage();
        var service = new OptionService(shell.CreateOptionGroup, storage, path);
        storage.GetOptions<FolderCompareOptions>().IsHideIdenticalFiles = true;
        storage.GetOptions<CompareOptions>().NewColor = Color.FromArgb(80, 1, 2, 3);
        IOptionGroup edit = service.StartEditGroup(IdeOptionsNode.IDENode);
        edit.SetValue(ComparisonOptions.IgnoreMemorySafetyCheckName, true);
        service.FinishEditGroup(IdeOptionsNode.IDENode, true);
        service.Save();

        var restarted = new OptionsStorage();
        IOptionGroup group = new OptionService(shell.CreateOptionGroup, restarted, path).GetOptionGroup(IdeOptionsNode.IDENode);
        Assert.True(restarted.GetOptions<FolderCompareOptions>().IsHideIdenticalFiles);
        Assert.Equal(Color.FromArgb(80, 1, 2, 3).ToArgb(), restarted.GetOptions<CompareOptions>().NewColor.ToArgb());
        Assert.Equal(true, group.GetValue(ComparisonOptions.IgnoreMemorySafetyCheckName));
        Directory.Delete(folder, true);
    }
}
