/*
 * Builds a ContextMenuStrip from a ContextMenuInfo and shows it at a point of the owner.
 * CreateItem maps each entry to a tool strip item or drops it, ShowContextMenu tidies the
 * separators, and Run wraps every click so that a failing command goes to the error service when
 * one can be resolved.
 */
using System;
using System.Windows.Forms;
using Devart.Common.IoC;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Builds a WinForms context menu from a ContextMenuInfo. Hidden actions are left out and
	/// separators are not doubled or left at the ends. The file manager's menu has no counterpart
	/// here and is left out.
	/// </summary>
	public class ContextMenuService : IContextMenuService
	{
		private readonly IocServiceProvider serviceProvider;

		public ContextMenuService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public bool IsContextMenuShown { get; private set; }

		public void ShowContextMenu(Control owner, ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (ContextMenuItemInfo info in menuInfo.Items)
			{
				ToolStripItem item = CreateItem(info, shortcutProvider);
				if (item == null)
				{
					continue;
				}
				bool isSeparator = item is ToolStripSeparator;
				// A separator is dropped when nothing precedes it or another separator does, and
				// the loop below trims trailing ones, so [sep, A, sep, sep, B, sep] ends as [A,
				// sep, B].
				if (isSeparator && (menu.Items.Count == 0 || menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
				{
					continue;
				}
				menu.Items.Add(item);
			}
			while (menu.Items.Count > 0 && menu.Items[menu.Items.Count - 1] is ToolStripSeparator)
			{
				menu.Items.RemoveAt(menu.Items.Count - 1);
			}
			// An empty menu is disposed without being shown, and IsContextMenuShown stays false.
			if (menu.Items.Count == 0)
			{
				menu.Dispose();
				return;
			}
			// Disposal is posted to the owner's message queue rather than done inside the Closed
			// handler of the menu being disposed, and this needs the owner's handle to exist.
			menu.Closed += (sender, e) => { IsContextMenuShown = false; owner.BeginInvoke(new MethodInvoker(menu.Dispose)); };
			IsContextMenuShown = true;
			menu.Show(owner, x, y);
		}

		private ToolStripItem CreateItem(ContextMenuItemInfo info, IShortcutProvider shortcutProvider)
		{
			if (info is SeparatorContextMenuItemInfo)
			{
				return new ToolStripSeparator();
			}

			ActionContextMenuItemInfo actionInfo = info as ActionContextMenuItemInfo;
			if (actionInfo != null)
			{
				IAction action = actionInfo.Action;
				IVisibleAction visible = action as IVisibleAction;
				// Actions without IVisibleAction are always shown; Enabled and Checked are read
				// once, when the menu is built.
				if (visible != null && !visible.Visible)
				{
					return null;
				}
				ToolStripMenuItem item = new ToolStripMenuItem(actionInfo.Caption);
				item.Enabled = action.Enabled;
				ILatchedAction latched = action as ILatchedAction;
				item.Checked = latched != null && latched.Latched;
				if (shortcutProvider != null)
				{
					item.ShortcutKeyDisplayString = shortcutProvider.GetShortcut(action.GetType());
				}
				item.Click += (sender, e) => Run(() => action.Execute());
				return item;
			}

			CustomActionContextMenuItemInfo customInfo = info as CustomActionContextMenuItemInfo;
			if (customInfo != null)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(customInfo.Caption);
				item.Enabled = customInfo.Enabled;
				item.Checked = customInfo.Checked;
				if (customInfo.Handler != null)
				{
					item.Click += (sender, e) => Run(() => customInfo.Handler());
				}
				return item;
			}

			return null;
		}

		/// <summary>
		/// A failing command is reported through the operation-failed service when there is one.
		/// </summary>
		private void Run(Action command)
		{
			try
			{
				command();
			}
			catch (Exception ex)
			{
				IOperationFailedProvider provider = serviceProvider.TryResolve<IOperationFailedProvider>();
				if (provider == null)
				{
					// With no error service the exception is rethrown with its stack kept.
					throw;
				}
				provider.ShowError(ex.Message, ex);
			}
		}
	}
}
