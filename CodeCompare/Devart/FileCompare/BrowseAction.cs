using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Loads a chosen file into a pane and compares again. Without arguments it reloads every pane
	/// from the path shown in its path box (refresh).
	/// </summary>
	public class BrowseAction : IAction
	{
		private readonly IocServiceProvider _serviceProvider;
		private readonly FileCompareControl _compareControl;

		public BrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl)
		{
			_serviceProvider = serviceProvider;
			_compareControl = compareControl;
		}

		protected IocServiceProvider ServiceProvider
		{
			get { return _serviceProvider; }
		}

		protected FileCompareControl CompareControl
		{
			get { return _compareControl; }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public string Description
		{
			get { return "Browse"; }
		}

		/// <summary>
		/// Arguments: the pane, the chosen path and whether Ctrl was held; none to reload all panes.
		/// </summary>
		public bool Execute(params object[] args)
		{
			if (args != null && args.Length >= 2)
				return Execute((FileCompareUnit)args[0], (string)args[1], args.Length > 2 && (bool)args[2]);
			bool result = true;
			FileCompareUnit first = null;
			foreach (CompareUnit unit in CompareControl.UnitsContainer)
			{
				FileCompareUnit fileUnit = unit as FileCompareUnit;
				if (fileUnit == null)
					continue;
				string path = fileUnit.GetCurrentBrowsePath() ?? fileUnit.ComparedFile.File;
				if (fileUnit.IsBrowsePathChanged() && !OnValidateFileChoosed(path))
				{
					fileUnit.ReapplyBrowsePath();
					result = false;
					continue;
				}
				result &= fileUnit.SetFile(path ?? string.Empty, fileUnit.IsBrowsePathChanged());
				if (first == null)
					first = fileUnit;
			}
			if (first != null)
				OnAfterApplyAllFiles(first);
			CheckLayout();
			return result;
		}

		public bool Execute(FileCompareUnit unit, string path, bool applyToAll)
		{
			if (!OnValidateFileChoosed(path))
			{
				unit.ReapplyBrowsePath();
				return false;
			}
			if (!unit.SetFile(path, true))
				return false;
			OnAfterApplyAllFiles(unit);
			CheckLayout();
			return true;
		}

		/// <summary>Checks a chosen path before it is loaded; false keeps the pane as it is.</summary>
		protected virtual bool OnValidateFileChoosed(string filePath)
		{
			return filePath != null;
		}

		/// <summary>Runs after a file was loaded, with the pane it was loaded into.</summary>
		protected virtual bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
		{
			return true;
		}

		protected virtual void CheckLayout()
		{
		}
	}
}
