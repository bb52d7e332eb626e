using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>A command shown as a list (combo box): its items and the selected one.</summary>
	public interface IListCommand : ICommand
	{
		IList<string> Items { get; }

		int SelectedIndex { get; set; }
	}
}
