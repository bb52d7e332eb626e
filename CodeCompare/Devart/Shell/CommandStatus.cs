namespace Devart.Shell
{
	/// <summary>Result of asking a command target to update or invoke a command.</summary>
	public enum CommandStatus
	{
		Unknown,
		NotSupported,
		Supported,
		Disable,
		Done,
		Handled,
		ResumeNextHandler
	}
}
