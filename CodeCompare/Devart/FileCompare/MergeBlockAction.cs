using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Base of the two-way merge commands: works on the difference at the caret of the active pane
	/// and copies from one pane of the pair into the other (to the right or to the left).
	/// </summary>
	public abstract class MergeBlockAction : IAction
	{
		private readonly TextCompareControl _compareControl;
		private readonly bool _toRight;

		protected MergeBlockAction(TextCompareControl compareControl, bool toRight)
		{
			_compareControl = compareControl;
			_toRight = toRight;
		}

		protected TextCompareControl CompareControl
		{
			get { return _compareControl; }
		}

		/// <summary>False for commands that work on all differences rather than the current one.</summary>
		protected virtual bool NeedsCurrentBlock
		{
			get { return true; }
		}

		public virtual bool Enabled
		{
			get
			{
				CompareUnit source, target;
				int index;
				if (!GetOperands(out source, out target, out index))
					return false;
				return target.Editor != null && !target.Editor.ReadOnly && (!NeedsCurrentBlock || index >= 0)
					&& (NeedsCurrentBlock || _compareControl.GetDifferences(source, target).Count > 0);
			}
		}

		public virtual string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			CompareUnit source, target;
			int index;
			if (!Enabled || !GetOperands(out source, out target, out index))
				return false;
			return Apply(source, target, index);
		}

		protected abstract bool Apply(CompareUnit source, CompareUnit target, int index);

		/// <summary>
		/// The pair is the active pane and the pane it is compared with; source and target follow
		/// the direction, index is the difference at the caret (-1 when the caret is on none).
		/// </summary>
		private bool GetOperands(out CompareUnit source, out CompareUnit target, out int index)
		{
			source = target = null;
			index = -1;
			CompareUnit unit = _compareControl.ActiveUnit ?? _compareControl.GetDefaultActiveUnit();
			CompareUnit other = _compareControl.GetCounterpart(unit);
			if (unit == null || other == null || unit.Editor == null)
				return false;
			bool unitIsLeft = _compareControl.UnitsMapping.GetNextUnit(unit) == other;
			CompareUnit left = unitIsLeft ? unit : other;
			CompareUnit right = unitIsLeft ? other : unit;
			source = _toRight ? left : right;
			target = _toRight ? right : left;
			int current = _compareControl.FindDifference(unit, other, unit.Editor.Selection.Y);
			index = current;
			return true;
		}
	}
}
