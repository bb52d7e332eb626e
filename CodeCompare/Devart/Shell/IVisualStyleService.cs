/*
 * Exposes the current VisualStyle, which can be set, and raises events when the style or the
 * system theme changes.
 */
using System;

namespace Devart.Shell
{
	/// <summary>The shell's colour theme.</summary>
	public interface IVisualStyleService
	{
		event EventHandler StyleChanged;

		event EventHandler SystemThemeChanged;

		VisualStyle Style { get; set; }
	}
}
