/*
 * Keeps the panes of a compare control keyed by slot in a SortedDictionary, so plain enumeration
 * yields them in slot order. VisibleUnits instead walks the control's LayoutManager.VisibleOrder,
 * looks each slot up and skips slots that have no pane.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The panes of a compare control by slot; VisibleUnits gives the shown ones in visible order.
	/// </summary>
	public class UnitsContainer : IEnumerable<CompareUnit>
	{
		private readonly TextCompareControl compareControl;
		private readonly SortedDictionary<UnitIndex, CompareUnit> units = new SortedDictionary<UnitIndex, CompareUnit>();

		public UnitsContainer(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		/// <summary>The pane of a slot, or null when the slot has none.</summary>
		public CompareUnit this[UnitIndex index]
		{
			get
			{
				CompareUnit unit;
				return this.units.TryGetValue(index, out unit) ? unit : null;
			}
		}

		public int Count
		{
			get { return this.units.Count; }
		}

		public IEnumerable<CompareUnit> VisibleUnits
		{
			get
			{
				foreach (UnitIndex index in this.compareControl.LayoutManager.VisibleOrder)
				{
					CompareUnit unit = this[index];
					if (unit != null)
						yield return unit;
				}
			}
		}

		public int VisibleCount
		{
			// Counted by running VisibleUnits to its end, because the iterator keeps no count of
			// its own.
			get { return new List<CompareUnit>(this.VisibleUnits).Count; }
		}

		public UnitIndex IndexOf(CompareUnit unit)
		{
			// A linear scan by reference to the pane. A pane not in the container gives
			// UnitIndex.None.
			foreach (KeyValuePair<UnitIndex, CompareUnit> pair in this.units)
				if (pair.Value == unit)
					return pair.Key;
			return UnitIndex.None;
		}

		internal void Add(UnitIndex index, CompareUnit unit)
		{
			// Assigning through the indexer replaces any pane already at that slot instead of
			// throwing.
			this.units[index] = unit;
		}

		internal void Clear()
		{
			this.units.Clear();
		}

		public IEnumerator<CompareUnit> GetEnumerator()
		{
			return this.units.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
