namespace Devart.FileCompare
{
    /// <summary>
    /// Interface for compare documents <see cref="IFileCompareDocument" />
    /// </summary>
    public interface IFileCompareDocument
    {
        /// <summary>
        /// Invokes when close the document without any dialogs <see cref="IFileCompareDocument" />.
        /// </summary>
        /// <returns>True if document closed</returns>
        bool CloseSilently();
    }
}
