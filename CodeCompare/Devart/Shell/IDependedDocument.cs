namespace Devart.Shell
{
	/// <summary>A document that lives inside another document.</summary>
	public interface IDependedDocument
	{
		IDocument ParentDocument { get; }
	}
}
