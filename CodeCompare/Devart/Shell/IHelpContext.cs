namespace Devart.Shell
{
	/// <summary>The help topic a control offers for F1.</summary>
	public interface IHelpContext
	{
		string HelpKeyword { get; }
	}
}
