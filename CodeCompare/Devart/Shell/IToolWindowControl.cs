namespace Devart.Shell
{
	/// <summary>The control of a tool window created by a module.</summary>
	public interface IToolWindowControl
	{
	}
}
