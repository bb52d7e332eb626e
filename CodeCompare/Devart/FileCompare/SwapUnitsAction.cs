/*
 * Base for actions that exchange the units shown at two layout places. Enabled requires a unit at
 * both places. Execute reads the current left, right and center indices and exchanges the two
 * chosen places. It then stores a new LayoutInfo that keeps the bottom index as it was.
 */
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Exchanges the panes shown at two places of the layout; offered when both places show a pane.
	/// </summary>
	public abstract class SwapUnitsAction : IAction
	{
		private readonly TextCompareControl _compareControl;
		private readonly UnitIndex _first;
		private readonly UnitIndex _second;

		protected SwapUnitsAction(TextCompareControl compareControl, UnitIndex firstPlace, UnitIndex secondPlace)
		{
			_compareControl = compareControl;
			_first = firstPlace;
			_second = secondPlace;
		}

		public bool Enabled
		{
			get { return _compareControl.UnitsMapping.GetUnitByOrdinaryIndex(_first) != null && _compareControl.UnitsMapping.GetUnitByOrdinaryIndex(_second) != null; }
		}

		public string Description
		{
			get { return "Swap panes"; }
		}

		public bool Execute(params object[] args)
		{
			if (!Enabled)
				return false;
			LayoutInfo layout = _compareControl.LayoutManager.LayoutInfo;
			UnitIndex left = layout.LeftUnitIndex, right = layout.RightUnitIndex, center = layout.CenterUnitIndex;
			// Both values are read before either is written; writing first would copy one value
			// into both places. For example, with left Left and center Base, swapping Left with
			// Base gives left Base and center Left.
			UnitIndex a = Get(_first, left, right, center);
			UnitIndex b = Get(_second, left, right, center);
			Set(_first, b, ref left, ref right, ref center);
			Set(_second, a, ref left, ref right, ref center);
			_compareControl.LayoutManager.LayoutInfo = new LayoutInfo(left, right, center, layout.BottomUnitIndex);
			return true;
		}

		/// <summary>
		/// Any place other than Left or Right is treated as the center.
		/// </summary>
		private static UnitIndex Get(UnitIndex place, UnitIndex left, UnitIndex right, UnitIndex center)
		{
			return place == UnitIndex.Left ? left : place == UnitIndex.Right ? right : center;
		}

		private static void Set(UnitIndex place, UnitIndex value, ref UnitIndex left, ref UnitIndex right, ref UnitIndex center)
		{
			if (place == UnitIndex.Left)
				left = value;
			else if (place == UnitIndex.Right)
				right = value;
			else
				center = value;
		}
	}
}
