namespace Devart.Shell.Compare
{
	/// <summary>
	/// Difference states that have a colour of their own.
	/// </summary>
	public enum DiffPaletteColors
	{
		Modified,
		New,
		Missing
	}
}
