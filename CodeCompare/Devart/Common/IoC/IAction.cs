namespace Devart.Common.IoC
{
	/// <summary>A user action behind a command: enabled state, description and execution.</summary>
	public interface IAction
	{
		bool Enabled { get; }

		string Description { get; }

		bool Execute(params object[] args);
	}
}
