namespace Devart.Shell
{
	/// <summary>The main window of the shell.</summary>
	public interface IMainForm
	{
	}
}
