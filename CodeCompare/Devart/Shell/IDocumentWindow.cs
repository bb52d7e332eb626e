namespace Devart.Shell
{
	/// <summary>The window that shows a document.</summary>
	public interface IDocumentWindow : IWindow
	{
		IDocument Document { get; }

		IDocumentView ActiveView { get; }

		/// <summary>Shows the document's current name and modified state.</summary>
		void OnDocumentStateChanged();
	}
}
