namespace Devart.CodeEditor.Properties
{
	using System;

	/// <summary>
	/// Identity of the Code Editor package; its GUID names the group of the editor's commands.
	/// </summary>
	internal static class CodeEditorPackage
	{
		public static readonly Guid PackageGuid = new Guid("8C3B2F46-7E5A-4C1D-9B0E-3F6A2D71C4E5");
	}
}
