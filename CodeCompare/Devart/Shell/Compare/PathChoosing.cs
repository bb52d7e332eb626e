namespace Devart.Shell.Compare
{
	/// <summary>Called when a path was chosen in a path box; false rejects it.</summary>
	public delegate bool PathChoosing(BrowseControl control, string selectedPath);
}
