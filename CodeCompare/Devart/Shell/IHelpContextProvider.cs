namespace Devart.Shell
{
	/// <summary>Something that offers a help topic for F1.</summary>
	public interface IHelpContextProvider
	{
		IHelpContext HelpContext { get; }
	}
}
