/*
 * Customizes the studio shell in three ways. One named option group is built as a
 * StudioOptionGroup, and every other name goes to the base shell. Command-line parsing is enabled
 * only for one recognized argument. The update-check command stays visible but is disabled while a
 * check is running.
 */
using Devart.CodeCompare;
using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using System;

internal sealed class CodeCompareShell : StudioShell
{
    public CodeCompareShell(StudioInitParameters parameters) : base(parameters)
    {
    }

    protected override string DefaultHelpKeyword
    {
        get
        {
            return OnlineDocumentationHelper.MainHelpPageUrl;
        }
    }

    public override IOptionGroup CreateOptionGroup(string name)
    {
        // The name is compared case-insensitively under the invariant culture, and each match
        // builds a new StudioOptionGroup.
        if (string.Compare(name, StringLookup.Get(-326497442), StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            return new StudioOptionGroup();
        }
        return base.CreateOptionGroup(name);
    }

    protected override CommandLine CreateCommandLine()
    {
        string[] args = Environment.GetCommandLineArgs();
        // GetCommandLineArgs puts the executable path at index 0, so Length == 2 means exactly one
        // user argument. Anything else, including no arguments at all, yields an EmptyCommandLine
        // that reports no options.
        if (args.Length == 2 && args[1] == StringLookup.Get(-326495216))
        {
            return new CommandLine('/', ':');
        }
        return new EmptyCommandLine();
    }

    protected override void CheckUpdates_Update(ICommand command, ref CommandStatus status, object parameter)
    {
        command.Visible = true;
        command.Enabled = !UpdateHelper.CheckUpdatesStarted;
    }
}
