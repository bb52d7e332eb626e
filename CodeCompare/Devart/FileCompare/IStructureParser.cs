namespace Devart.FileCompare
{
    /// <summary>
    /// This interface provides possibility to create certain type of structure parser
    /// </summary>
    public interface IStructureParser
    {
        /// <summary>
        /// Returns the top level element of the code's structure tree
        /// </summary>
        /// <returns>
        /// <see cref="CodeElement"/> instance which is the root of the structure
        /// </returns>
        /// <seealso cref="CodeElement"/>
        CodeElement GetCodeTree();
    }
}
