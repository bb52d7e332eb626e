/*
 * Stores the command target it is given and runs a handler setup that is empty, so no command
 * handlers are registered.
 */
namespace Devart.CodeEditor
{
	using Devart.Shell;
	using Devart.Shell.Utils;

	public class CodeEditorModuleCommandHandlers
	{
		private ICommandTarget commandTarget;

		public CodeEditorModuleCommandHandlers(CommandTargetHelper commandTarget)
		{
			this.commandTarget = commandTarget;
			InitializeHandlers();
		}

		private void InitializeHandlers()
		{
		}
	}
}
