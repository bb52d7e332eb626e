/*
 * Wires an action through the IoC provider, ActionRegistry and CommandService, then checks the
 * routing. Invoking a command named like a registered action runs that action, and updating the
 * command copies the action's Enabled and Latched state onto it. A command that no registered
 * action handles is reported NotSupported and disabled.
 */
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using Xunit;

public class CommandRoutingTests
{
    /// <summary>
    /// Flips Latched on each Execute; the test expects that latched value to surface as the
    /// command's Checked state.
    /// </summary>
    class ToggleAction : IAction, ILatchedAction
    {
        public bool Latched { get; private set; }
        public bool Enabled => true;
        public string Description => "toggle";

        public bool Execute(params object[] args)
        {
            Latched = !Latched;
            return true;
        }
    }

    [Fact]
    public void ActionRegistryRoutesCommandsToTheirActions()
    {
        var provider = new IocServiceProvider();
        var target = new CommandTargetHelper();
        // Registered before ActionRegistry is built from this provider; the same instance is then
        // added to the command service as its target.
        provider.AddService(typeof(ICommandTarget), target);
        provider.Add(typeof(IActionService), typeof(ActionService));
        provider.Resolve<IActionService>().RegisterAction<ToggleAction>();
        var registry = new ActionRegistry(provider);
        registry.RegisterAction(typeof(ToggleAction), "Toggle", "Group");

        var commands = new CommandService();
        commands.AddCommandTarget(target);
        ICommand command = commands.AddCommand("Toggle", "Group", "Group", "Toggle", "Toggle", -1, CommandBehaviour.CheckButton);
        ICommand unknown = commands.AddCommand("Other", "Group", "Group", "Other", "Other", -1, CommandBehaviour.Default);

        Assert.Equal(CommandStatus.Done, commands.InvokeCommand(command, null));
        commands.UpdateCommand(command, null);
        Assert.True(command.Enabled);
        Assert.True(command.Checked);

        // No handler knows the other command, so it is disabled.
        unknown.Enabled = true;
        Assert.Equal(CommandStatus.NotSupported, commands.UpdateCommand(unknown, null));
        Assert.False(unknown.Enabled);
    }
}
