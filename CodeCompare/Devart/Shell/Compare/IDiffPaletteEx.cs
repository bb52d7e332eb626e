namespace Devart.Shell.Compare
{
	/// <summary>
	/// A difference palette that also gives the colours of whole items (rows of a tree).
	/// </summary>
	public interface IDiffPaletteEx
	{
	}
}
