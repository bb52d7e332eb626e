/*
 * Keeps a pane's warnings and reports every change: each way a Collection<T> can change its items
 * goes through an override that raises Changed once the change is made.
 */
using System;
using System.Collections.ObjectModel;

namespace Devart.CodeCompare
{
	/// <summary>The warnings of a pane; Changed is raised after each change.</summary>
	public class WarningCollection : Collection<Warning>
	{
		public event EventHandler Changed;

		public void RemoveAll<T>() where T : Warning
		{
			// Walks from the end so that a removal does not shift items not yet checked; each
			// removal raises Changed on its own.
			for (int i = Count - 1; i >= 0; i--)
				if (this[i] is T)
					RemoveAt(i);
		}

		public bool ContainsCritialWarning()
		{
			foreach (Warning warning in this)
				if (warning.IsCritical)
					return true;
			return false;
		}

		protected override void InsertItem(int index, Warning item)
		{
			base.InsertItem(index, item);
			OnChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnChanged();
		}

		protected override void SetItem(int index, Warning item)
		{
			base.SetItem(index, item);
			OnChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnChanged();
		}

		private void OnChanged()
		{
			// Copied first so that a handler removed after the check is still not null when it is
			// called.
			EventHandler handler = this.Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
