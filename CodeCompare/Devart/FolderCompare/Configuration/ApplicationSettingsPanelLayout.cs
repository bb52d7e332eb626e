namespace Devart.FolderCompare.Configuration
{
	/// <summary>
	/// Field names of the folder tree columns; they match the column keys the tree is built with.
	/// </summary>
	internal static class ApplicationSettingsPanelLayout
	{
		public const string NameColumn = "optionsName";

		public const string ModDateColumn = "optionsModifiedDate";
	}
}
