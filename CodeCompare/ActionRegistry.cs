/*
 * Keeps a table from command id and group to action type and hooks each registered command into
 * the shell's ICommandTarget, so running or refreshing a command finds its action again by the
 * command's Name and Group. Every registration funnels into RegisterActionWithHandlers, which
 * records the pair and installs either the caller's handlers or this class's ExecuteCommand and
 * UpdateCommandStatus. Those default handlers call GetAction2, which asks IActionService for an
 * instance of the stored type on every call; nothing is cached here.
 */
using System;
using System.Collections.Generic;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;

sealed class ActionRegistry
{
  private IocServiceProvider _serviceProvider;
  private Dictionary<CommandKey, Type> _commandActions;

  public ActionRegistry(IocServiceProvider serviceProvider)
  {
    _serviceProvider = serviceProvider;
    _commandActions = new Dictionary<CommandKey, Type>();
  }

  public void RegisterAction(Type actionType, string commandId, string commandGroup)
  {
    RegisterActionWithHandler(actionType, commandId, commandGroup, null);
  }

  public void RegisterActionWithHandler(Type actionType, string commandId, string commandGroup, CommandHandler statusHandler)
  {
    RegisterActionWithHandlers(actionType, commandId, commandGroup, null, statusHandler);
  }

  public void RegisterActionWithHandlers(Type actionType, string commandId, string commandGroup, CommandHandler handler, CommandHandler statusHandler)
  {
    CommandKey key = new CommandKey(commandId, commandGroup);
    // Dictionary.Add throws on a duplicate id and group pair, and it runs before the handlers are
    // hooked up, so a repeated registration changes nothing in the command target.
    _commandActions.Add(key, actionType);

    // A null handler falls back to this class's own: RegisterAction leaves both null,
    // RegisterActionWithHandler supplies only the status one.
    _serviceProvider.Resolve<ICommandTarget>()
      .RegisterCommandHandlers(commandId, commandGroup,
        handler ?? new CommandHandler(ExecuteCommand), statusHandler ?? new CommandHandler(UpdateCommandStatus)
      );
  }

  public IAction GetAction2(string commandId, string commandGroup)
  {
    CommandKey key = new CommandKey(commandId, commandGroup);
    Type type;
    if (!_commandActions.TryGetValue(key, out type)) 
      return null;
    return _serviceProvider.Resolve<IActionService>().GetAction(type);
  }

  public CommandKey FindCommandKey(Type actionType)
  {
    // Linear scan over all keys; the first key whose type matches wins, and null means the type
    // was never registered.
    foreach (var pair in _commandActions.Keys)
    {
      if (_commandActions[pair] == actionType)
        return pair;
    }
    return null;
  }

  void ExecuteCommand(ICommand sender, ref CommandStatus status, object tag)
  {
    IAction action = GetAction2(sender.Name, sender.Group);
    if (action == null)
    {
      status = CommandStatus.Unknown;
      return;
    }
    
    action.Execute();
    status = CommandStatus.Done;
  }

  void UpdateCommandStatus(ICommand sender, ref CommandStatus status, object tag)
  {
    try
    {
      IAction action = GetAction2(sender.Name, sender.Group);
      if (action == null)
      {
        status = CommandStatus.Unknown;
        return;
      }

      if (action is IVisibleAction)
        sender.Visible = ((IVisibleAction)action).Visible;

      sender.Enabled = action.Enabled;
      
      if (action is ILatchedAction)
        sender.Checked = ((ILatchedAction)action).Latched;

      if (action is IOverrideEditorShortcutAction)
      {
        if (!sender.Enabled)
          status = CommandStatus.Unknown;
      }
    }
    catch (Exception exception)
    {
      // Failures while updating status are shown or traced here, never rethrown to the shell.
      IOperationFailedProvider provider = GlobalServices.ServiceProvider.TryResolve<IOperationFailedProvider>();
      if (provider != null)
        provider.ShowError(String.Format(StringLookup.hn(-326491824), sender.Group, sender.Name), exception);
      else
        Tracer.WriteError(exception);
    }
  }
}
