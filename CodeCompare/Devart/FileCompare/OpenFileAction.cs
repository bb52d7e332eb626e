/*
 * Base for actions that open the browse dialog of one pane's file box. A subclass fixes a
 * zero-based position, which is matched against the currently visible units on every read. The
 * action is therefore disabled whenever fewer panes are shown.
 */
using System.Collections.Generic;
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Opens the file dialog of the path box of a pane, chosen by its place on the screen.</summary>
	public abstract class OpenFileAction : IAction
	{
		private readonly FileCompareControl _compareControl;
		private readonly int _position;

		protected OpenFileAction(FileCompareControl compareControl, int position)
		{
			_compareControl = compareControl;
			_position = position;
		}

		private FileCompareUnit Unit
		{
			get
			{
				List<CompareUnit> units = new List<CompareUnit>(_compareControl.UnitsContainer.VisibleUnits);
				// A position at or past the visible count gives null, and so does a visible unit
				// that is not a FileCompareUnit; both leave the action disabled.
				return _position < units.Count ? units[_position] as FileCompareUnit : null;
			}
		}

		public bool Enabled
		{
			get { return Unit != null; }
		}

		public string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			FileCompareUnit unit = Unit;
			if (unit == null)
				return false;
			unit.OpenBrowseDialog();
			return true;
		}
	}
}
