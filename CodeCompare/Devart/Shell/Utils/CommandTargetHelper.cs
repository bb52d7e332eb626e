using System.Collections.Generic;

namespace Devart.Shell.Utils
{
	/// <summary>
	/// Command target over a table of handlers keyed by command name and group. A command without
	/// handlers gives NotSupported; a handler starts from Handled and may change the status.
	/// </summary>
	public class CommandTargetHelper : ICommandTarget
	{
		private readonly Dictionary<string, CommandHandler[]> handlers = new Dictionary<string, CommandHandler[]>();

		public virtual string ShortcutContext
		{
			get { return string.Empty; }
		}

		public void RegisterCommandHandlers(string commandName, string context, CommandHandler invokeHandler, CommandHandler updateHandler)
		{
			this.handlers[GetKey(commandName, context)] = new CommandHandler[] { invokeHandler, updateHandler };
		}

		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			return this.Call(command, 1, parameter);
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			return this.Call(command, 0, parameter);
		}

		private CommandStatus Call(ICommand command, int kind, object parameter)
		{
			CommandHandler[] pair;
			if (command == null || !this.handlers.TryGetValue(GetKey(command.Name, command.Group), out pair) || pair[kind] == null)
				return CommandStatus.NotSupported;
			CommandStatus status = CommandStatus.Handled;
			pair[kind](command, ref status, parameter);
			return status;
		}

		private static string GetKey(string name, string group)
		{
			return name + "\n" + group;
		}
	}
}
