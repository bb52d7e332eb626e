using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Which slot is shown at each place of the compare control: left, right, between them
	/// (center) and below (bottom). None leaves the place empty.
	/// </summary>
	public sealed class LayoutInfo
	{
		public LayoutInfo(UnitIndex leftUnitIndex, UnitIndex rightUnitIndex, UnitIndex centerUnitIndex, UnitIndex bottomUnitIndex)
		{
			this.LeftUnitIndex = leftUnitIndex;
			this.RightUnitIndex = rightUnitIndex;
			this.CenterUnitIndex = centerUnitIndex;
			this.BottomUnitIndex = bottomUnitIndex;
		}

		public UnitIndex LeftUnitIndex { get; private set; }

		public UnitIndex RightUnitIndex { get; private set; }

		public UnitIndex CenterUnitIndex { get; private set; }

		public UnitIndex BottomUnitIndex { get; private set; }

		/// <summary>The shown slots in visible order: left, center, right, bottom.</summary>
		public IList<UnitIndex> VisibleOrder
		{
			get
			{
				List<UnitIndex> order = new List<UnitIndex>();
				foreach (UnitIndex index in new UnitIndex[] { this.LeftUnitIndex, this.CenterUnitIndex, this.RightUnitIndex, this.BottomUnitIndex })
					if (index != UnitIndex.None && !order.Contains(index))
						order.Add(index);
				return order;
			}
		}
	}
}
