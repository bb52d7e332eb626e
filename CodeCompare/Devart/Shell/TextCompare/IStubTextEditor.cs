namespace Devart.Shell.TextCompare
{
	/// <summary>Marks an editor that stands in for a file that could not be shown.</summary>
	public interface IStubTextEditor
	{
	}
}
