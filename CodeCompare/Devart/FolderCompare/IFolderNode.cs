/*
 * Implemented by nodes that expose a list of child CompareNode items.
 */
using System.Collections.Generic;

namespace Devart.FolderCompare
{
    public interface IFolderNode
    {
        IList<CompareNode> Children { get; }
    }
}
