/*
 * Stores a command's fixed identity, set once by the constructor: name, group, group name,
 * tooltip, image index and behaviour. It also holds mutable UI state: Text, Enabled, Visible,
 * Checked, and the list items with their selection. CommandService creates these in AddCommand.
 */
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>A shell command; also a list command, for commands placed as combo boxes.</summary>
	public sealed class Command : IListCommand
	{
		private readonly List<string> items = new List<string>();

		public Command(string name, string group, string groupName, string text, string toolTip, int imageIndex, CommandBehaviour behaviour)
		{
			this.Name = name;
			this.Group = group;
			this.GroupName = groupName;
			this.Text = text;
			this.ToolTip = toolTip;
			this.ImageIndex = imageIndex;
			this.Behaviour = behaviour;
			// Commands start visible but not enabled; Enabled stays false until something sets it.
			this.Visible = true;
			// -1 means no item is selected, which matches Items starting empty.
			this.SelectedIndex = -1;
		}

		public string Name { get; private set; }

		public string Group { get; private set; }

		public string GroupName { get; private set; }

		public string Text { get; set; }

		public string ToolTip { get; private set; }

		public int ImageIndex { get; private set; }

		public CommandBehaviour Behaviour { get; private set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }

		public bool Checked { get; set; }

		public IList<string> Items
		{
			get { return this.items; }
		}

		public int SelectedIndex { get; set; }
	}
}
