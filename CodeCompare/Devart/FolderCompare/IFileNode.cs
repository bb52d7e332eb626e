/*
 * Exposes a settable length for file nodes in the comparison tree.
 */
namespace Devart.FolderCompare
{
    public interface IFileNode
    {
        long Length { get; set; }
    }
}
