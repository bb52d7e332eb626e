namespace Devart.FileCompare
{
    /// <summary>
    /// Helper interface, which should be implemented by Developer Studio platform
    /// </summary>
    public interface IStudioFilesHelper
    {
        /// <returns>
        /// True if file is new, false - otherwise.
        /// </returns>
        bool IsFileNew(FileCompareUnit compareUnit);
    }
}
