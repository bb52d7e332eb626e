namespace Devart.Shell.TextCompare
{
	/// <summary>Draws the diff marks of an editor (blocks, buttons, selection line).</summary>
	public interface IDiffEditorRenderer
	{
	}
}
