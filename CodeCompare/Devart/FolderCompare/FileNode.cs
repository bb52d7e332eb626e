/*
 * A compare-tree node for a single file, adding to CompareNode a byte length that callers set
 * after construction.
 */
namespace Devart.FolderCompare
{
    public class FileNode : CompareNode, IFileNode
    {
        #region Construction

        public FileNode(string name) 
            : base(name)
        {
        }

        #endregion //Construction

        #region Private Fields

        /// <summary>
        /// Starts at -1 until Length is assigned, and the setter stores any value without checks.
        /// </summary>
        private long fileSize = -1;

        #endregion //Private Fields

        #region Public Properties

        public long Length
        {
            get
            {
                return fileSize;
            }
            set
            {
                fileSize = value;
            }
        }

        #endregion //Public Properties
    }
}
