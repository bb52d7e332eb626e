using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Keeps which slots are shown where, and whether panes stand side by side or one above the
	/// other; raises LayoutChanged on each change.
	/// </summary>
	public class LayoutManager
	{
		private LayoutInfo layoutInfo;
		private bool isUseForthUnit;
		private bool isHorizontal;

		public LayoutManager(LayoutInfo layoutInfo)
		{
			this.layoutInfo = layoutInfo;
		}

		public event EventHandler LayoutChanged;

		public LayoutInfo LayoutInfo
		{
			get { return this.layoutInfo; }
			set
			{
				this.layoutInfo = value;
				OnLayoutChanged();
			}
		}

		public bool IsUseForthUnit
		{
			get { return this.isUseForthUnit; }
			set
			{
				this.isUseForthUnit = value;
				OnLayoutChanged();
			}
		}

		/// <summary>
		/// The shown slots in visible order; while IsUseForthUnit is set the fourth slot follows
		/// them in a view of three panes. A two-pane view never gains a third pane.
		/// </summary>
		public IList<UnitIndex> VisibleOrder
		{
			get
			{
				IList<UnitIndex> order = this.layoutInfo.VisibleOrder;
				if (this.isUseForthUnit && order.Count > 2 && !order.Contains(UnitIndex.Forth))
					order.Add(UnitIndex.Forth);
				return order;
			}
		}

		/// <summary>True when the panes are stacked one above the other.</summary>
		public bool IsHorizontal
		{
			get { return this.isHorizontal; }
			set
			{
				this.isHorizontal = value;
				OnLayoutChanged();
			}
		}

		private void OnLayoutChanged()
		{
			EventHandler handler = this.LayoutChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
