/*
 * Lets TreeUtils walk any reference-type tree through parent, children and container queries.
 */
using System.Collections.Generic;

namespace Devart.FolderCompare
{
    public interface ITreeAdapter<T> where T : class
    {
        T GetParent(T node);

        IList<T> GetChildren(T node);

        bool IsContainer(T node);
    }
}
