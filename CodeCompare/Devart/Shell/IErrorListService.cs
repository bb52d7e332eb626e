namespace Devart.Shell
{
	/// <summary>The error list of the shell.</summary>
	public interface IErrorListService
	{
		void RemoveErrors(string moniker);
	}
}
