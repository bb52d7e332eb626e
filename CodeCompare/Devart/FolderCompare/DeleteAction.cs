namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;

	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Delete action.
	/// </summary>
	public class DeleteAction : IAction, IOverrideEditorShortcutAction, ICaptionProvider
	{
		private readonly IocServiceProvider _serviceProvider;
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public DeleteAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
		{
			this._serviceProvider = serviceProvider;
			this._compareControl = compareControl;
		}

		private bool CheckDeleteOne(ComparisonResultView data)
		{
			// The left or right title is chosen by the focused tree, and the name comes from the
			// left node (the node on the view's own side).
			return this.CheckDelete(String.Format(Strings.ConfirmDeleteOne, (this._compareControl.IsSourceTreeFocused ? Strings.TitleLeft : Strings.TitleRight), data.GetLeftNode().Name));
		}

		private bool CheckDeleteMany()
		{
			return this.CheckDelete(Strings.ConfirmDeleteMany);
		}

		private bool CheckDelete(string confirmation)
		{
			IMessageService messageService = _serviceProvider.Resolve<IMessageService>();
			// No message service counts as a refused confirmation, so nothing is deleted.
			return (messageService != null && messageService.ShowPromptOkCancel(confirmation, null));
		}

		private List<ComparisonResultView> GetNodesData()
		{
			List<ComparisonResultView> allNodesData = this._compareControl.GetNodeDataInActiveSource();
			List<ComparisonResultView> nodesData = new List<ComparisonResultView>(allNodesData.Count);
			foreach (ComparisonResultView data in allNodesData)
			{
				// Rows without a left node are dropped, so they are never deleted and never count
				// toward enabling.
				if (data.GetLeftNode() != null)
				{
					nodesData.Add(data);
				}
			}
			return nodesData;
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="DeleteAction"/> is enabled.
		/// </summary>
		/// <value><b>true</b> if enabled; otherwise, <b>false</b>.</value>
		public bool Enabled
		{
			get
			{
				if (!this._compareControl.ValidateCompareResult())
					return false;
				if (this._compareControl.IsBusy)
					return false;

				return this.GetNodesData().Count > 0;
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
				return Strings.DeleteDescription;
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns><b>true</b> if action has been successfully executed; otherwise, <b>false</b>.</returns>
		public bool Execute(params object[] args)
		{
			// The focused tree, not the active panel, chooses the side that is deleted.
			bool isSource = this._compareControl.IsSourceTreeFocused;
			List<ComparisonResultView> nodesData = this.GetNodesData();
			// Confirmation comes first; DeleteNodes runs only after OK.
			if ((nodesData.Count == 1 ? this.CheckDeleteOne(nodesData[0]) :
				this.CheckDeleteMany()) &&
				this._compareControl.Controller.DeleteNodes(nodesData, isSource))
			{
				return true;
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
				return Strings.DeleteCaption;
			}
		}
		#endregion
	}
}
