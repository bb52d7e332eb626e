/*
 * The main window. BuildCommandBars turns the command bar registry into menus, toolbars, combo
 * boxes and split buttons, and maps each item it creates to its command. That map drives state
 * refreshes, which happen on a 250 ms timer, when a menu or split drop-down opens, and after every
 * invocation. Key presses go first to Ctrl+F4 and then to the shortcut table, and middle clicks on
 * tabs close documents. Tool windows dock at the left with a splitter that follows their
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// The main window: a menu bar and toolbars built from the registered command bars, a tabbed
	/// document area and a status bar. Command states are refreshed on a timer and when a menu
	/// opens.
	/// </summary>
	public sealed class StudioMainForm : Form, IMainForm
	{
		private readonly MenuStrip menuStrip = new MenuStrip();
		private readonly Panel toolbarPanel = new Panel { Dock = DockStyle.Top, AutoSize = true };
		private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
		private readonly StatusStrip statusStrip = new StatusStrip();
		private readonly Dictionary<Guid, Control> toolWindows = new Dictionary<Guid, Control>();
		/// <summary>
		/// Started by BuildCommandBars and stopped in OnFormClosed; each tick refreshes every
		/// command item.
		/// </summary>
		private readonly Timer updateTimer = new Timer { Interval = 250 };
		/// <summary>
		/// Every item made by CreateItem, mapped to its command; separators and sub-menus are not
		/// in it, so they are never refreshed.
		/// </summary>
		private readonly Dictionary<ToolStripItem, ICommand> commandItems = new Dictionary<ToolStripItem, ICommand>();
		/// <summary>
		/// Keyed by bar id so that UpdateBarVisibility can show or hide the matching menu.
		/// </summary>
		private readonly Dictionary<string, ToolStripMenuItem> subMenus = new Dictionary<string, ToolStripMenuItem>();
		private readonly Dictionary<string, ToolStrip> toolbars = new Dictionary<string, ToolStrip>();
		private readonly Dictionary<Keys, ICommand> shortcuts = new Dictionary<Keys, ICommand>();
		private ICommandService commands;
		private ICommandBarService commandBars;

		public StudioMainForm()
		{
			this.Size = new Size(1024, 700);
			this.StartPosition = FormStartPosition.CenterScreen;
			// Docking lays out the last added control first, so the status strip takes the bottom,
			// the menu sits above the toolbars, and the tabs, added first, fill the rest.
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.toolbarPanel);
			this.Controls.Add(this.menuStrip);
			this.Controls.Add(this.statusStrip);
			this.MainMenuStrip = this.menuStrip;
			this.updateTimer.Tick += (s, e) => this.UpdateCommands(this.commandItems.Keys);
			this.tabControl.MouseUp += this.OnTabMouseUp;
		}

		public TabControl DocumentTabs
		{
			get { return this.tabControl; }
		}

		public StatusStrip StatusBar
		{
			get { return this.statusStrip; }
		}

		public MenuStrip Menu
		{
			get { return this.menuStrip; }
		}

		public IEnumerable<ToolStrip> Toolbars
		{
			get { return this.toolbars.Values; }
		}

		/// <summary>Docks a tool window at the left of the document area, hidden until shown.</summary>
		public void AddToolWindow(Guid guid, Control control)
		{
			// The host starts hidden, and the splitter copies its visibility whenever it changes.
			Panel host = new Panel { Dock = DockStyle.Left, Width = 250, Visible = false };
			control.Dock = DockStyle.Fill;
			host.Controls.Add(control);
			Splitter splitter = new Splitter { Dock = DockStyle.Left, Visible = false };
			host.VisibleChanged += (s, e) => splitter.Visible = host.Visible;
			this.Controls.Add(splitter);
			this.Controls.Add(host);
			// After these moves and BringToFront, child order is tabs, splitter, host, so the host
			// docks at the edge first, the splitter beside it, and the tabs fill; each new host
			// lands inside the ones already there.
			this.Controls.SetChildIndex(splitter, 0);
			this.Controls.SetChildIndex(host, 1);
			this.tabControl.BringToFront();
			this.toolWindows[guid] = host;
		}

		public void SetToolWindowVisible(Guid guid, bool visible)
		{
			Control host;
			// An unknown guid is ignored.
			if (this.toolWindows.TryGetValue(guid, out host))
				host.Visible = visible;
		}

		/// <summary>Builds the menus and toolbars from the command bar registry.</summary>
		public void BuildCommandBars(ICommandService commandService, ICommandBarService commandBarService)
		{
			this.commands = commandService;
			this.commandBars = commandBarService;
			// Everything is cleared first, so the method can be called again to rebuild from a
			// changed registry.
			this.menuStrip.Items.Clear();
			this.toolbarPanel.Controls.Clear();
			this.commandItems.Clear();
			this.subMenus.Clear();
			this.toolbars.Clear();

			// Top-level menus are the sub-bars whose parent is the menu bar, ordered by Position.
			foreach (CommandBar bar in this.SortedBars(CommandBarType.SubBar, StandardIDs.MenuBarID))
				this.menuStrip.Items.Add(this.CreateSubMenu(bar));

			List<ToolStrip> strips = new List<ToolStrip>();
			// Toolbars are taken whatever their parent, ordered by Position.
			foreach (CommandBar bar in this.commandBars.Bars.Where(b => b.Type == CommandBarType.Toolbar).OrderBy(b => b.Position))
			{
				ToolStrip strip = new ToolStrip { Text = bar.Name, GripStyle = ToolStripGripStyle.Visible };
				strip.Items.AddRange(this.CreateItems(bar.Id, false).ToArray());
				this.toolbars[bar.Id] = strip;
				strips.Add(strip);
			}
			// Strips docked to the top stack upwards, so the last added shows first.
			for (int i = strips.Count - 1; i >= 0; i--)
			{
				// With positions A=1 and B=2, B is added first and A last, so A sits on top.
				strips[i].Dock = DockStyle.Top;
				this.toolbarPanel.Controls.Add(strips[i]);
			}

			// Removing the handler before adding it keeps rebuilds from subscribing twice.
			this.commandBars.BarVisibilityChanged -= this.OnBarVisibilityChanged;
			this.commandBars.BarVisibilityChanged += this.OnBarVisibilityChanged;
			this.UpdateBarVisibility();
			this.UpdateCommands(this.commandItems.Keys);
			this.updateTimer.Start();
		}

		/// <summary>Binds a key to a command; the key invokes it while the command is enabled.</summary>
		public void AddShortcut(Keys keys, ICommand command)
		{
			// A second binding of the same keys replaces the first.
			this.shortcuts[keys] = command;
		}

		/// <summary>
		/// Ctrl+F4 closes the active document window; a bound key invokes its command, except Esc
		/// in a text box, which the box takes itself.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			IWindowService windows = ServiceManager.TryGetService<IWindowService>();
			// Ctrl+F4 is checked before the shortcut table, so while a document window is active a
			// command bound to Ctrl+F4 is never reached.
			if (keyData == (Keys.Control | Keys.F4) && windows != null && windows.ActiveDocumentWindow != null)
			{
				windows.ActiveDocumentWindow.Close();
				return true;
			}
			ICommand command;
			// Esc pressed in any TextBoxBase is left to base processing, so the box gets it.
			if (this.shortcuts.TryGetValue(keyData, out command) && !(keyData == Keys.Escape && Control.FromHandle(msg.HWnd) is TextBoxBase))
			{
				// The state is refreshed just before the check; a disabled command falls through
				// to base, so the key is processed normally.
				this.commands.UpdateCommand(command, null);
				if (command.Enabled)
				{
					this.Invoke(command);
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>A middle click on a tab closes its document window.</summary>
		private void OnTabMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Middle)
				return;
			// Finds the tab under the pointer, then the document whose window owns that tab page.
			for (int i = 0; i < this.tabControl.TabCount; i++)
			{
				if (this.tabControl.GetTabRect(i).Contains(e.Location))
				{
					IDocument document = ServiceManager.Documents.Documents.FirstOrDefault(d => d.Window is DocumentWindow && ((DocumentWindow)d.Window).Page == this.tabControl.TabPages[i]);
					if (document != null)
						document.Window.Close();
					// Only the first tab hit is handled, even when no document matches it.
					return;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Stopping the timer keeps ticks from refreshing items after the form has closed.
			this.updateTimer.Stop();
			base.OnFormClosed(e);
		}

		private IEnumerable<CommandBar> SortedBars(CommandBarType type, string parentId)
		{
			return this.commandBars.Bars.Where(b => b.Type == type && b.ParentId == parentId).OrderBy(b => b.Position);
		}

		private ToolStripMenuItem CreateSubMenu(CommandBar bar)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem(bar.Name);
			menu.DropDownItems.AddRange(this.CreateItems(bar.Id, true).ToArray());
			// Only this menu's own items are refreshed, just before it drops down.
			menu.DropDownOpening += (s, e) => this.UpdateCommands(menu.DropDownItems.Cast<ToolStripItem>());
			this.subMenus[bar.Id] = menu;
			return menu;
		}

		/// <summary>
		/// The items of a bar: its controls and its sub-bars, by position; a control flagged to
		/// begin a group gets a separator in front. Controls of unknown commands are left out.
		/// </summary>
		private List<ToolStripItem> CreateItems(string barId, bool menuStyle)
		{
			// Controls and sub-bars are kept as factories with their positions, so that both kinds
			// are built interleaved in position order; on equal positions the stable sort keeps
			// controls ahead of sub-bars.
			var entries = new List<KeyValuePair<int, Func<ToolStripItem>>>();
			foreach (CommandBarControl control in this.commandBars.Controls.Where(c => c.BarId == barId))
			{
				ICommand command = this.commands.FindCommand(control.CommandName, control.CommandGroup);
				// A control whose command cannot be found produces no item.
				if (command == null)
					continue;
				CommandBarControl current = control;
				entries.Add(new KeyValuePair<int, Func<ToolStripItem>>(control.Position, () => this.CreateItem(current, command, menuStyle)));
			}
			foreach (CommandBar bar in this.SortedBars(CommandBarType.SubBar, barId))
			{
				CommandBar current = bar;
				entries.Add(new KeyValuePair<int, Func<ToolStripItem>>(bar.Position, () => this.CreateSubMenu(current)));
			}
			List<ToolStripItem> items = new List<ToolStripItem>();
			List<CommandBarControl> flagged = this.commandBars.Controls.Where(c => c.BarId == barId && (c.Flags & CommandBarItemFlags.BeginGroup) != 0).ToList();
			foreach (var entry in entries.OrderBy(e => e.Key))
			{
				ToolStripItem item = entry.Value();
				ICommand command;
				// Only command items can begin a group, and a flagged control must match the
				// item's position, command name and group; sub-menus never get a separator.
				bool beginGroup = this.commandItems.TryGetValue(item, out command) && flagged.Any(c => c.Position == entry.Key && c.CommandName == command.Name && c.CommandGroup == command.Group);
				// A flagged first item gets no leading separator.
				if (beginGroup && items.Count > 0)
					items.Add(new ToolStripSeparator());
				items.Add(item);
			}
			return items;
		}

		private ToolStripItem CreateItem(CommandBarControl control, ICommand command, bool menuStyle)
		{
			ToolStripItem item;
			if (control.Type == CommandBarControlType.ComboBox && !menuStyle)
			{
				// Combos exist only on toolbars; a width of zero or less becomes 80. In menus the
				// control becomes a menu item.
				ToolStripComboBox combo = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = control.Width > 0 ? control.Width : 80 };
				combo.SelectedIndexChanged += (s, e) => this.OnComboSelected(combo, command);
				item = combo;
			}
			else if (control.Type == CommandBarControlType.SplitButton && !menuStyle && control.PopupId != null)
			{
				ToolStripSplitButton split = new ToolStripSplitButton(command.Text) { DisplayStyle = ToolStripItemDisplayStyle.Text };
				// The drop-down is built from the popup bar in menu style; a split button without
				// a popup id becomes a plain button.
				split.DropDownItems.AddRange(this.CreateItems(control.PopupId, true).ToArray());
				split.ButtonClick += (s, e) => this.Invoke(command);
				split.DropDownOpening += (s, e) => this.UpdateCommands(split.DropDownItems.Cast<ToolStripItem>());
				item = split;
			}
			else if (menuStyle)
			{
				item = new ToolStripMenuItem(command.Text);
				item.Click += (s, e) => this.Invoke(command);
			}
			else
			{
				item = new ToolStripButton(command.Text) { DisplayStyle = ToolStripItemDisplayStyle.Text };
				item.Click += (s, e) => this.Invoke(command);
			}
			item.ToolTipText = command.ToolTip;
			// This registration is what makes the item refresh and what lets CreateItems test it
			// for a group start.
			this.commandItems[item] = command;
			return item;
		}

		private void Invoke(ICommand command)
		{
			try
			{
				this.commands.InvokeCommand(command, null);
			}
			catch (Exception exception)
			{
				// A failing command is reported to the handler instead of escaping the click
				// event.
				ServiceManager.HandleExceptionThreadSafe(this, exception);
			}
			// Every item is refreshed, since one command can change the state of others.
			this.UpdateCommands(this.commandItems.Keys);
		}

		private void OnComboSelected(ToolStripComboBox combo, ICommand command)
		{
			IListCommand list = command as IListCommand;
			// UpdateCombo's own SelectedIndex assignment raises this event too, but by then the
			// command already holds that index, so the check returns without invoking.
			if (list == null || combo.SelectedIndex < 0 || combo.SelectedIndex == list.SelectedIndex)
				return;
			list.SelectedIndex = combo.SelectedIndex;
			// The command's text becomes the chosen string before it runs.
			command.Text = (string)combo.SelectedItem;
			this.Invoke(command);
		}

		private void OnBarVisibilityChanged(object sender, EventArgs e)
		{
			this.UpdateBarVisibility();
		}

		private void UpdateBarVisibility()
		{
			foreach (CommandBar bar in this.commandBars.Bars)
			{
				ToolStrip strip;
				if (this.toolbars.TryGetValue(bar.Id, out strip))
					strip.Visible = bar.Visible;
				ToolStripMenuItem menu;
				if (this.subMenus.TryGetValue(bar.Id, out menu))
					menu.Available = bar.Visible;
			}
			this.menuStrip.PerformLayout();
		}

		/// <summary>Asks the command targets for the state of each command and shows it.</summary>
		private void UpdateCommands(IEnumerable<ToolStripItem> items)
		{
			// The loop runs over a copy, so changes to the dictionary or to a drop-down's items
			// during an update cannot break it.
			foreach (ToolStripItem item in items.ToList())
			{
				ICommand command;
				if (!this.commandItems.TryGetValue(item, out command))
					continue;
				try
				{
					this.commands.UpdateCommand(command, null);
				}
				catch (Exception exception)
				{
					ServiceManager.TraceException(this, exception);
					// A command whose update throws is traced and shown disabled rather than left
					// in its old state.
					command.Enabled = false;
				}
				item.Enabled = command.Enabled;
				item.Available = command.Visible;
				if (item is ToolStripButton)
					((ToolStripButton)item).Checked = command.Checked;
				else if (item is ToolStripMenuItem)
					((ToolStripMenuItem)item).Checked = command.Checked;
				else if (item is ToolStripComboBox)
					this.UpdateCombo((ToolStripComboBox)item, command as IListCommand);
			}
		}

		private void UpdateCombo(ToolStripComboBox combo, IListCommand command)
		{
			if (command == null)
				return;
			// The items are replaced only when the list differs, so the selection is not reset on
			// every tick.
			if (!combo.Items.Cast<string>().SequenceEqual(command.Items))
			{
				combo.Items.Clear();
				combo.Items.AddRange(command.Items.ToArray());
			}
			// The index is set only when it differs and is below the item count; for example,
			// index 5 with three items leaves the combo as it is.
			if (combo.SelectedIndex != command.SelectedIndex && command.SelectedIndex < combo.Items.Count)
				combo.SelectedIndex = command.SelectedIndex;
		}
	}
}
