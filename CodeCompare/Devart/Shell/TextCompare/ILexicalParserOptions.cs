/*
 * Read-only settings given to ILexicalParser.Parse and set on an IWrappedParser.
 */
namespace Devart.Shell.TextCompare
{
	public interface ILexicalParserOptions
	{
		bool IgnoreCase { get; }
	}
}
