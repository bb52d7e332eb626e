/*
 * Registers seven editor commands under the package's command group, then adds five menu buttons
 * for three of them. Go To Definition goes into the code editor's menu group, while Comment and
 * Uncomment each appear twice. CodeEditorModule registers the command group before it calls this.
 */
namespace Devart.CodeEditor
{
	using Devart.Shell;
	using Devart.Shell.Utils;
	using Devart.CodeEditor.Properties;

	/// <summary>
	/// Provides methods for adding and removing commands and menus in the environment.
	/// </summary>
	public static class CodeEditorUI
	{
		/// <summary>
		/// Add commands and menu items.
		/// </summary>
		public static void SetupUI()
		{
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBar = ServiceManager.CommandBars;
			// Every command and button below uses this package GUID string as its group.
			string cmdGuidString = CodeEditorPackage.PackageGuid.ToString();
			
			// Each command pairs an identifier, looked up by name in the command resources, with
			// its text and tooltip from CodeEditorSR. Every command is also tied to the standard
			// command set name and uses the Insert behaviour.
			commands.AddCommand(Resources_Commands.GetString("cmdidGotoDefinition"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.GotoDefinitionCmdText, CodeEditorSR.GotoDefinitionCmdToolTip, 216, CommandBehaviour.Insert);

			// The remaining six commands follow the same pattern; only the identifier, the strings
			// and the numeric argument change.
			commands.AddCommand(Resources_Commands.GetString("cmdidEditComment"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditCommentCodeCmdText, CodeEditorSR.EditCommentCodeCmdToolTip, 210, CommandBehaviour.Insert);
			commands.AddCommand(Resources_Commands.GetString("cmdidEditUncomment"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditUncommentCodeCmdText, CodeEditorSR.EditUncommentCodeCmdToolTip, 211, CommandBehaviour.Insert);
			commands.AddCommand(Resources_Commands.GetString("cmdidEditListMembers"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditListMembersCmdText, CodeEditorSR.EditListMembersCmdToolTip, 204, CommandBehaviour.Insert);
			commands.AddCommand(Resources_Commands.GetString("cmdidEditParameterInfo"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditParameterInfoCmdText, CodeEditorSR.EditParameterInfoCmdToolTip, 205, CommandBehaviour.Insert);
			commands.AddCommand(Resources_Commands.GetString("cmdidEditQuickInfo"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditQuickInfoCmdText, CodeEditorSR.EditQuickInfoCmdToolTip, 206, CommandBehaviour.Insert);
			commands.AddCommand(Resources_Commands.GetString("cmdidEditCompleteWord"), cmdGuidString, "guidStandardCommandSet97", CodeEditorSR.EditCompleteWordCmdText, CodeEditorSR.EditCompleteWordCmdToolTip, 207, CommandBehaviour.Insert);

			// A button finds its command through the same resource name and package GUID, so the
			// two names must match.
			commandBar.AddBarControl(CommandBarControlType.Button, Resources_Commands.GetString("cmdidGotoDefinition"), cmdGuidString, CodeEditor.MenuGroup, 510, null);

			commandBar.AddBarControl(CommandBarControlType.Button, Resources_Commands.GetString("cmdidEditComment"), cmdGuidString, TextEditor.Resources.TextEditorMenus.Edit, 1510, null);
			commandBar.AddBarControl(CommandBarControlType.Button, Resources_Commands.GetString("cmdidEditUncomment"), cmdGuidString, TextEditor.Resources.TextEditorMenus.Edit, 1520, null);

			// Comment and Uncomment also sit under the advanced edit menu. The four completion
			// commands get no button here.
			commandBar.AddBarControl(CommandBarControlType.Button, Resources_Commands.GetString("cmdidEditComment"), cmdGuidString, CodeEditorMenus.EditAdvanced, 554, null);
			commandBar.AddBarControl(CommandBarControlType.Button, Resources_Commands.GetString("cmdidEditUncomment"), cmdGuidString, CodeEditorMenus.EditAdvanced, 555, null);
		}
	}
}
