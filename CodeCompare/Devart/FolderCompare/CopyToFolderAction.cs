namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;

	using Devart.Common;
	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Copy to folder... action.
	/// </summary>
	public class CopyToFolderAction : IAction, ICaptionProvider
	{
		private readonly IocServiceProvider _serviceProvider;
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyToFolderAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public CopyToFolderAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
		{
			this._serviceProvider = serviceProvider;
			this._compareControl = compareControl;
		}

		/// <summary>
		/// These are static, so the last chosen folder and copy mode carry over to every instance
		/// for the rest of the session.
		/// </summary>
		private static string _targetFolder;
		private static string _defaultTargetFolder;
		private static StructureCopyMode _copyMode = StructureCopyMode.Relative;

		private List<ComparisonResultView> GetNodesData()
		{
			return this._compareControl.GetNodeDataInActiveSource();
		}

		private IMessageService MessageService
		{
			get
			{
				return this._serviceProvider.Resolve<IMessageService>();
			}
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="CopyToFolderAction"/> is enabled.
		/// </summary>
		/// <value><b>true</b> if enabled; otherwise, <b>false</b>.</value>
		public bool Enabled
		{
			get
			{
				if (this._compareControl.IsBusy)
					return false;

				// Rows in a state matching the active panel count as nothing to copy, like OK; one
				// row in any other state enables the action.
				ComparisonState comparisonState = this._compareControl.IsSourcePanelActive ? ComparisonState.OnlyInTarget : ComparisonState.OnlyInSource;
				bool hasNotOks = false;
				foreach (ComparisonResultView data in this.GetNodesData())
				{
					if (data.GetResult().State != ComparisonState.Identical && data.GetResult().State != comparisonState)
					{
						hasNotOks = true;
						break;
					}
				}

				return hasNotOks;
			}
		}

		/// <summary>
		/// Gets the description of the action.
		/// </summary>
		/// <value>The description of the action.</value>
		public string Description
		{
			get
			{
				return Strings.CopyToFolderDescription;
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns><b>true</b> if action has been successfully executed; otherwise, <b>false</b>.</returns>
		public bool Execute(params object[] args)
		{
			List<ComparisonResultView> nodesData = this.GetNodesData();

			if (nodesData.Count > 0)
			{
				if (_defaultTargetFolder == null)
				{
					_defaultTargetFolder = _targetFolder;
				}

				FolderCopyDialog dlg = new FolderCopyDialog();
				if (_defaultTargetFolder == null)
				{
					_defaultTargetFolder = _targetFolder;
				}
				dlg.TargetFolder = _defaultTargetFolder;
				dlg.CopyMode = _copyMode;

				// The chosen folder and mode are saved only when the dialog is confirmed.
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					_defaultTargetFolder = dlg.TargetFolder;
					_targetFolder = _defaultTargetFolder;
					_copyMode = dlg.CopyMode;
					this._compareControl.Controller.CopyTo(nodesData, _defaultTargetFolder, _copyMode);
					return true;
				}
			}
			return false;
		}
		#endregion

		#region ICaptionProvider Members

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public string Caption
		{
			get
			{
				return Strings.CopyToFolderCaption;
			}
		}
		#endregion
	}
}
