using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Maps places on the screen to panes: which slot is shown first, which pane follows a pane,
	/// and which pane stands at the left, right or center place.
	/// </summary>
	public class UnitsMapping
	{
		private readonly TextCompareControl compareControl;

		public UnitsMapping(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		public UnitIndex FirstVisibleUnitIndex
		{
			get
			{
				IList<UnitIndex> order = this.compareControl.LayoutManager.VisibleOrder;
				return order.Count > 0 ? order[0] : UnitIndex.None;
			}
		}

		/// <summary>The pane shown after the given one, or null for the last (or a null) pane.</summary>
		public CompareUnit GetNextUnit(CompareUnit unit)
		{
			List<CompareUnit> visible = new List<CompareUnit>(this.compareControl.UnitsContainer.VisibleUnits);
			int i = visible.IndexOf(unit);
			return i >= 0 && i + 1 < visible.Count ? visible[i + 1] : null;
		}

		public CompareUnit GetPreviousUnit(CompareUnit unit)
		{
			List<CompareUnit> visible = new List<CompareUnit>(this.compareControl.UnitsContainer.VisibleUnits);
			int i = visible.IndexOf(unit);
			return i > 0 ? visible[i - 1] : null;
		}

		/// <summary>
		/// The pane at a place: Left is the left place, Right the right one, Base the center.
		/// </summary>
		public CompareUnit GetUnitByOrdinaryIndex(UnitIndex place)
		{
			LayoutInfo layout = this.compareControl.LayoutManager.LayoutInfo;
			UnitIndex index;
			switch (place)
			{
				case UnitIndex.Left: index = layout.LeftUnitIndex; break;
				case UnitIndex.Right: index = layout.RightUnitIndex; break;
				case UnitIndex.Base: index = layout.CenterUnitIndex; break;
				default: index = layout.BottomUnitIndex; break;
			}
			return this.compareControl.UnitsContainer[index];
		}
	}
}
