/*
 * Two toggle actions for the folder comparison control, each flipping one hide filter in the
 * control's Options and reporting that flag as its latched state.
 */
using System;
using Devart.Common.IoC;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Gets if empty folders on either site to be excluded from the comparison.
	/// </summary>
	public class HideEmptyFoldersAction : IAction, ILatchedAction
	{
		private readonly FolderCompareControl m_compareControl;

		public HideEmptyFoldersAction(FolderCompareControl compareControl)
		{
			m_compareControl = compareControl;
		}

		public bool Enabled { get { return true; } }
		public string Description { get { return Res.GetString("Action.HideEmptyFolders"); } }
		/// <summary>
		/// Inverts the flag on every call, ignoring parameters, and always reports success; Latched
		/// reads the same flag, so it reflects the new state right after.
		/// </summary>
		bool IAction.Execute(object[] parameters)
		{
			m_compareControl.Options.IsHideEmptyFolders = !m_compareControl.Options.IsHideEmptyFolders;
			return true;
		}
		public bool Latched { get { return m_compareControl.Options.IsHideEmptyFolders; } }
	}

	/// <summary>
	/// Gets if identical pairs will be excluded from the results.
	/// </summary>
	public class HideIdenticalFilesAction : IAction, ILatchedAction
	{
		private readonly FolderCompareControl m_compareControl;

		public HideIdenticalFilesAction(FolderCompareControl compareControl)
		{
			m_compareControl = compareControl;
		}

		public bool Enabled { get { return true; } }
		public string Description { get { return Res.GetString("Action.HideIdenticalFiles"); } }
		/// <summary>
		/// Same toggle as the empty-folder action, applied to the identical-files flag.
		/// </summary>
		bool IAction.Execute(object[] parameters)
		{
			m_compareControl.Options.IsHideIdenticalFiles = !m_compareControl.Options.IsHideIdenticalFiles;
			return true;
		}
		public bool Latched { get { return m_compareControl.Options.IsHideIdenticalFiles; } }
	}
}
