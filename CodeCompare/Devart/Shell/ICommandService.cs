using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>
	/// The shell's commands, keyed by name and group, and their routing to command targets.
	/// </summary>
	public interface ICommandService
	{
		IList<ICommand> Commands { get; }

		ICommand AddCommand(string name, string group, string groupName, string text, string toolTip, int imageIndex, CommandBehaviour behaviour);

		void RegisterCommandGroup(string group, Guid guid);

		ICommand FindCommand(string name, string group);

		void AddCommandTarget(ICommandTarget target);

		CommandStatus UpdateCommand(ICommand command, object parameter);

		CommandStatus InvokeCommand(ICommand command, object parameter);
	}
}
