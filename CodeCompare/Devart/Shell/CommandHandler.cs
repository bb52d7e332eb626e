namespace Devart.Shell
{
	/// <summary>Handles the invocation or the status update of a command.</summary>
	public delegate void CommandHandler(ICommand command, ref CommandStatus status, object parameter);
}
