using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.TextCompare;
using Xunit;

public class ActivatePaneTests
{
    // The app's activate-pane command reaches the action the file comparison binds to it.
    [Fact]
    public void ActivateSecondCommandFocusesTheSecondPane()
    {
        StartTests.RunInShell(shell =>
        {
            new StudioCreateFileCompareAction().Execute();
            var control = ((CompareDocumentBase)ServiceManager.Documents.ActiveDocument).GetServiceProvider().Resolve<FileCompareControl>();
            // Start on the left pane so that a move to the right pane shows the command took
            // effect.
            control.ActiveUnit = control.UnitsContainer[UnitIndex.Left];
            ICommand command = ServiceManager.Commands.FindCommand(CodeCompareIDs.ActivateSecondCmd, CommandGroups.GetFileCompareGroup());
            // Invoked through the shell's command service, not on the control, so the binding to
            // the file compare group is what gets tested.
            Assert.Equal(CommandStatus.Done, ServiceManager.Commands.InvokeCommand(command, null));
            Assert.Same(control.UnitsContainer[UnitIndex.Right], control.ActiveUnit);
        });
    }
}
