namespace Devart.Common.IoC
{
	/// <summary>
	/// Marks an action whose shortcut the editor gets back while the action is disabled.
	/// </summary>
	public interface IOverrideEditorShortcutAction
	{
	}
}
