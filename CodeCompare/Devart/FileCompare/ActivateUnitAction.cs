using System.Collections.Generic;
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Puts the focus into the editor (or the path box) of a pane chosen by its place on the
	/// screen or by its distance from the active pane.
	/// </summary>
	public abstract class ActivateUnitAction : IAction
	{
		private readonly FileCompareControl _compareControl;

		protected ActivateUnitAction(FileCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		protected FileCompareControl CompareControl
		{
			get { return _compareControl; }
		}

		/// <summary>The pane to activate, or null.</summary>
		protected abstract CompareUnit GetUnit();

		/// <summary>True to focus the path box instead of the editor.</summary>
		protected virtual bool ActivatePath
		{
			get { return false; }
		}

		public bool Enabled
		{
			get { return GetUnit() != null; }
		}

		public string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			CompareUnit unit = GetUnit();
			if (unit == null)
				return false;
			_compareControl.ActiveUnit = unit;
			if (ActivatePath)
				_compareControl.ActivateBrowseControl(_compareControl.UnitsContainer.IndexOf(unit));
			else if (unit.Editor != null)
				unit.Editor.Activate();
			return true;
		}

		/// <summary>The shown pane at a position of the visible order, or null.</summary>
		protected CompareUnit GetVisibleUnit(int position)
		{
			List<CompareUnit> units = new List<CompareUnit>(_compareControl.UnitsContainer.VisibleUnits);
			return position >= 0 && position < units.Count ? units[position] : null;
		}

		/// <summary>The shown pane a number of places from the active one, wrapping around.</summary>
		protected CompareUnit GetRelativeUnit(int step)
		{
			List<CompareUnit> units = new List<CompareUnit>(_compareControl.UnitsContainer.VisibleUnits);
			if (units.Count == 0)
				return null;
			int i = units.IndexOf(_compareControl.ActiveUnit);
			return units[((i < 0 ? 0 : i + step) % units.Count + units.Count) % units.Count];
		}
	}
}
