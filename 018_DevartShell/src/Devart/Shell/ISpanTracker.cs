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
	}
}
