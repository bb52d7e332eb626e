namespace Devart.Shell
{
	/// <summary>The window that shows a document.</summary>
	public interface IDocumentWindow : IWindow
	{
		IDocument Document { get; }

		IDocumentView ActiveView { get; }
	}
}
