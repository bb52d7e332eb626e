/*
 * Holds the registration data of one command bar; the properties can be read anywhere but set only
 * inside this assembly.
 */
using System;

namespace Devart.Shell
{
	/// <summary>A command bar as registered: toolbar, sub-menu or popup menu.</summary>
	public sealed class CommandBar
	{
		public CommandBarType Type { get; internal set; }

		public string Id { get; internal set; }

		public string Name { get; internal set; }

		public string ParentId { get; internal set; }

		public int Position { get; internal set; }

		public bool Visible { get; internal set; }

		public string CommandName { get; internal set; }

		public string CommandGroup { get; internal set; }

		/// <summary>
		/// Being a Guid, it is Guid.Empty when never set.
		/// </summary>
		public Guid ToolWindowGuid { get; internal set; }
	}
}
