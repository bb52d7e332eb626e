namespace Devart.Shell.Compare
{
	/// <summary>
	/// Text shown for an action in menus.
	/// </summary>
	public interface ICaptionProvider
	{
		string Caption { get; }
	}
}
