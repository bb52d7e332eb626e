namespace Devart.Shell
{
	/// <summary>Something that handles commands: updates their state and invokes them.</summary>
	public interface ICommandTarget
	{
		string ShortcutContext { get; }

		void RegisterCommandHandlers(string commandName, string context, CommandHandler invokeHandler, CommandHandler updateHandler);

		CommandStatus UpdateCommand(ICommand command, object parameter);

		CommandStatus InvokeCommand(ICommand command, object parameter);
	}
}
