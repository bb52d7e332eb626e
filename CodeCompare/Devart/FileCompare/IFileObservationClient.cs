namespace Devart.FileCompare
{
    /// <summary>
    /// Clients of the file observe service can connect to it and be notified about document's name changes.
    /// </summary>
    public interface IFileObservationClient
    {
        /// <summary>
        /// Notifies about full path change of existing document.
        /// </summary>
        /// <param name="oldName">
        /// Original full path of a document.
        /// </param>
        /// <param name="newName">
        /// New full path of a document.
        /// </param>
        void NameChanged(string oldName, string newName);
    }
}
