namespace Devart.FileCompare
{
    /// <summary>
    /// Interface service for observing files.
    /// </summary>
    public interface IFileObserver
    {
        /// <summary>
        /// Subscribes to changes of a FileCompareUnit file.
        /// </summary>
        /// <param name="unit">
        /// File to observe.
        /// </param>
        void Subscribe(FileCompareUnit unit);

        /// <summary>
        /// Unsubscribes from notifications of a FileCompareUnit file.
        /// </summary>
        /// <param name="unit">
        /// File to stop observing.
        /// </param>
        void Unsubscribe(FileCompareUnit unit);
    }
}
