namespace Devart.Shell
{
	/// <summary>The markers an editor shows in its text.</summary>
	public interface ITextMarkerCollection
	{
	}
}
