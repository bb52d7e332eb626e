namespace Devart.Shell
{
	/// <summary>
	/// Keeps named line ranges of an editor in place while the text around them is edited.
	/// </summary>
	public interface ISpanTracker
	{
		void SetTrackingSpan(int id, IBlockScope scope);

		IBlockScope GetTrackingSpan(int id);

		void RemoveTrackingSpan(int id);

		/// <summary>The lines from startLine up to endLine became delta lines more (fewer when negative).</summary>
		void UpdateSpans(int startLine, int endLine, int delta);
	}
}
