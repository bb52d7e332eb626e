namespace Devart.Shell.TextCompare
{
	/// <summary>An editor that asks its host to draw the diff marks over its text.</summary>
	public interface IDiffRendererSupport
	{
		event RenderEventHandler Render;
	}
}
