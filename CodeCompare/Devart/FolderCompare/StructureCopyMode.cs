/*
 * Selects a structure copy mode: None, Relative or Base.
 */
namespace Devart.FolderCompare
{
	public enum StructureCopyMode
	{
		None = 0,
		Relative = 1,
		Base = 2
	}
}
