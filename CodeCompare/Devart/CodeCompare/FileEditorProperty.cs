namespace Devart.CodeCompare
{
	/// <summary>Names of editor properties set by the file comparison.</summary>
	public static class FileEditorProperty
	{
		/// <summary>The editor may change the section (language) of its text.</summary>
		public const string IsAbleToChangeSection = "IsAbleToChangeSection";
	}
}
