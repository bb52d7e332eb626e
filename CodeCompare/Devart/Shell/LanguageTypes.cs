namespace Devart.Shell
{
	/// <summary>Languages a text can be shown and parsed as.</summary>
	public enum LanguageTypes
	{
		Undefined,
		None,
		Text,
		CSharp,
		VisualBasic,
		Cpp,
		Css,
		Html,
		Java,
		JavaScript,
		Json,
		Markdown,
		Pascal,
		Perl,
		Php,
		Python,
		Ruby,
		Shell,
		Sql,
		Xml,
		Batch,
		Custom
	}
}
