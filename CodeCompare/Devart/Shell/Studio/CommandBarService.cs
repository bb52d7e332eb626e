/*
 * Keeps two lists, command bars and the controls placed on them, and hands both out as read-only
 * views. Bars are unique by Id, because adding a bar with an existing Id replaces the old one.
 * Controls are never de-duplicated. Every AddBarControl overload funnels into the seven-argument
 * one, and AddBarComboBox sets width and editability on top of that. SetBarVisible raises
 * BarVisibilityChanged only when a known bar actually changes.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>Registry of command bars and bar controls, read by the main window to build its UI.</summary>
	public sealed class CommandBarService : ICommandBarService
	{
		private readonly List<CommandBar> bars = new List<CommandBar>();
		private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

		public event EventHandler BarVisibilityChanged;

		public IList<CommandBar> Bars
		{
			// AsReadOnly wraps the live list, so callers see later additions but cannot add or
			// remove through the wrapper.
			get { return this.bars.AsReadOnly(); }
		}

		public IList<CommandBarControl> Controls
		{
			get { return this.controls.AsReadOnly(); }
		}

		public CommandBar AddCommandBar(CommandBarType type, string id, string name, string parentId, int position, bool visible, string commandName, string commandGroup, Guid toolWindowGuid)
		{
			CommandBar bar = new CommandBar { Type = type, Id = id, Name = name, ParentId = parentId, Position = position, Visible = visible, CommandName = commandName, CommandGroup = commandGroup, ToolWindowGuid = toolWindowGuid };
			// Removing every bar with the same Id first keeps Ids unique. The replacement is
			// appended, so it moves to the end of Bars even when the old bar came earlier.
			this.bars.RemoveAll(b => b.Id == id);
			this.bars.Add(bar);
			return bar;
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position)
		{
			// Defaults to no flags and no popup.
			return this.AddBarControl(type, commandName, commandGroup, barId, position, CommandBarItemFlags.None, null);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, CommandBarItemFlags flags)
		{
			return this.AddBarControl(type, commandName, commandGroup, barId, position, flags, null);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, string popupId)
		{
			return this.AddBarControl(type, commandName, commandGroup, barId, position, CommandBarItemFlags.None, popupId);
		}

		public CommandBarControl AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, CommandBarItemFlags flags, string popupId)
		{
			CommandBarControl control = new CommandBarControl { Type = type, CommandName = commandName, CommandGroup = commandGroup, BarId = barId, Position = position, Flags = flags, PopupId = popupId };
			// There is no duplicate check, so adding the same command to the same bar twice yields
			// two controls.
			this.controls.Add(control);
			return control;
		}

		public CommandBarControl AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string barId, int position, int width, bool editable)
		{
			// This goes through the five-argument overload, so the combo box gets no flags and no
			// popup.
			CommandBarControl control = this.AddBarControl(type, commandName, commandGroup, barId, position);
			control.Width = width;
			control.Editable = editable;
			return control;
		}

		public CommandBar FindBar(string id)
		{
			// Returns the first bar with this Id, or null; AddCommandBar keeps Ids unique, so at
			// most one can match.
			return this.bars.Find(b => b.Id == id);
		}

		public void SetBarVisible(string id, bool visible)
		{
			CommandBar bar = this.FindBar(id);
			// An unknown Id or an unchanged value returns without raising the event, so handlers
			// run only on a real change.
			if (bar == null || bar.Visible == visible)
				return;
			bar.Visible = visible;
			// Copying the handler to a local keeps the null check and the call on the same
			// delegate, even if the last subscriber detaches in between.
			EventHandler handler = this.BarVisibilityChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
