/*
 * Carries one bar control's placement data; any code may read it, but only this assembly sets it.
 */
namespace Devart.Shell
{
	/// <summary>A command placed on a bar at a position.</summary>
	public sealed class CommandBarControl
	{
		public CommandBarControlType Type { get; internal set; }

		public string CommandName { get; internal set; }

		public string CommandGroup { get; internal set; }

		public string BarId { get; internal set; }

		public int Position { get; internal set; }

		/// <summary>
		/// A [Flags] value, so flags may be combined; None is zero.
		/// </summary>
		public CommandBarItemFlags Flags { get; internal set; }

		public string PopupId { get; internal set; }

		public int Width { get; internal set; }

		public bool Editable { get; internal set; }
	}
}
