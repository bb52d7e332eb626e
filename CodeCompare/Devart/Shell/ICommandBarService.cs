/*
 * Declares the service that creates command bars, places command controls on them, finds a bar by
 * its string id and switches its visibility, with an event for visibility changes.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>The command bars (toolbars, menus, popups) and the controls placed on them.</summary>
	public interface ICommandBarService
	{
		IList<CommandBar> Bars { get; }

		IList<CommandBarControl> Controls { get; }

		event EventHandler BarVisibilityChanged;

		/// <summary>
		/// The new bar is found later by id through FindBar and SetBarVisible.
		/// </summary>
		CommandBar AddCommandBar(CommandBarType type, string id, string name, string parentId, int position, bool visible, string commandName, string commandGroup, Guid toolWindowGuid);

		/// <summary>
		/// The overloads differ only in the optional flags and popupId; each places the command
		/// named by commandName and commandGroup on the bar with barId at a position.
		/// </summary>
		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, CommandBarItemFlags flags);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, string popupId);

		CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, CommandBarItemFlags flags, string popupId);

		/// <summary>
		/// The width and editable arguments apply to the combo box added.
		/// </summary>
		CommandBarControl AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, int width, bool editable);

		CommandBar FindBar(string id);

		void SetBarVisible(string id, bool visible);
	}
}
