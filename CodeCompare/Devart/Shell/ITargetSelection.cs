using System;
using System.Drawing;

namespace Devart.Shell
{
	/// <summary>
	/// The selection of a search target, which "in selection" searches are limited to.
	/// </summary>
	public interface ITargetSelection
	{
		event EventHandler TargetSelectionChanged;

		bool IsEmpty { get; }

		Rectangle SelectionRectangle { get; }
	}
}
