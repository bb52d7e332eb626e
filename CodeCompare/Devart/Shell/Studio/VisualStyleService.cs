/*
 * Holds the current visual style, which starts as Light, and raises StyleChanged only when a
 * different style is assigned. It also forwards system colour preference changes as
 * SystemThemeChanged.
 */
using System;
using Microsoft.Win32;

namespace Devart.Shell.Studio
{
	/// <summary>The colour theme; a change of the system colours raises SystemThemeChanged.</summary>
	public sealed class VisualStyleService : IVisualStyleService
	{
		private VisualStyle style = VisualStyle.Light;

		public VisualStyleService()
		{
			// The static SystemEvents subscription keeps this instance reachable for the rest of
			// the process.
			SystemEvents.UserPreferenceChanged += this.OnUserPreferenceChanged;
		}

		public event EventHandler StyleChanged;

		public event EventHandler SystemThemeChanged;

		public VisualStyle Style
		{
			get { return this.style; }
			set
			{
				if (this.style == value)
					return;
				this.style = value;
				EventHandler handler = this.StyleChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			EventHandler handler = this.SystemThemeChanged;
			// Preference changes in any category other than Color are ignored.
			if (handler != null && e.Category == UserPreferenceCategory.Color)
				handler(this, EventArgs.Empty);
		}
	}
}
