/*
 * Finds the display text of the shortcut bound to the command an action type is registered under.
 * The command key comes from the ActionRegistry, the command from the studio command service, and
 * the entry from the active scheme's tables, searching the active context's table before the
 * fixed-named one. The first match is formatted by DevExpress BarShortcut.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using DevExpress.XtraBars;
using Devart.Shell;

/// <summary>Looks up the keyboard shortcut assigned to an action's command.</summary>
internal sealed class ShortcutProvider : Devart.Shell.Compare.IShortcutProvider
{
	// fields
	private ActionRegistry actionRegistry;

	// constructors
	public ShortcutProvider(ActionRegistry actionRegistry)
	{
		this.actionRegistry = actionRegistry;
	}

	// IShortcutProvider members
	public string GetShortcut(Type actionType)
	{
		CommandKey commandKey = actionRegistry.FindCommandKey(actionType);
		if (commandKey != null)
		{
			IList tables = GetActiveShortcutTables();
			IShortcutTableEntry foundEntry = null;
			for (int i = 0; i < tables.Count; i++)
			{
				ICommand command = ServiceManager.Commands.FindCommand(commandKey.GetCategory(), commandKey.GetCommandName());
				if (command != null)
				{
					// The first table holding an entry wins, so a context binding hides a
					// fixed-named one.
					IShortcutTableEntry entry = ((IShortcutTable)tables[i]).FindEntry(command);
					if (entry != null)
					{
						foundEntry = entry;
						break;
					}
				}
			}
			if (foundEntry != null)
			{
				return new BarShortcut((Keys)foundEntry.FirstKey, (Keys)foundEntry.SecondKey).ToString();
			}
		}
		// Empty when the action has no key, the command is unknown or no table binds it.
		return string.Empty;
	}

	// methods
	private static IList GetActiveShortcutTables()
	{
		// Holds at most two tables: the context's first, then the fixed-named one.
		ArrayList tables = new ArrayList(2);
		IShortcutManager shortcutManager = ServiceManager.Shortcuts;
		if (shortcutManager == null)
		{
			return tables;
		}

		IShortcutScheme scheme = shortcutManager.ActiveScheme;
		if (scheme == null)
		{
			return tables;
		}

		IShortcutContext context = shortcutManager.ActiveContext;
		if (context != null)
		{
			IShortcutTable contextTable = scheme.ShortcutTables[context.Name];
			if (contextTable != null)
			{
				tables.Add(contextTable);
			}
		}

		// The fixed-named table is skipped when it is already the active context's, so it is not
		// searched twice.
		if (context == null || context.Name != StringLookup.hn(-326484366))
		{
			IShortcutTable globalTable = scheme.ShortcutTables[StringLookup.hn(-326484366)];
			if (globalTable != null)
			{
				tables.Add(globalTable);
			}
		}
		return tables;
	}
}
