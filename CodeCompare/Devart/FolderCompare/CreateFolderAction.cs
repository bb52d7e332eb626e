namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;

	using Devart.Common;
	using Devart.Shell.Compare;
	using Devart.Common.IoC;

	/// <summary>
	/// Represents Create folder action.
	/// </summary>
	public class CreateFolderAction : IAction, ICaptionProvider
	{
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateFolderAction"/> class.
		/// </summary>
		/// <param name="compareControl">The compare control.</param>
		public CreateFolderAction(FolderCompareControl compareControl)
		{
			this._compareControl = compareControl;
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="CreateFolderAction"/> is enabled.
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

				List<ComparisonResultView> nodesData = this._compareControl.GetNodeDataInActiveSource();

				FolderComparerResult comparerResult = null;
				if (nodesData.Count == 1)
				{
					comparerResult = nodesData[0].GetResult();
				}
				else if (nodesData.Count == 0)
				{
					comparerResult = this._compareControl.CompareResult;
				}

				CompareNode activeComparedNode = null;
			// ReSharper disable ConditionIsAlwaysTrueOrFalse
				if (comparerResult != null)
				{
					activeComparedNode = this._compareControl.IsSourcePanelActive ?
						comparerResult.SourceNode : comparerResult.TargetNode;
				}
			// ReSharper restore ConditionIsAlwaysTrueOrFalse

				// do nothing in this state
				if (activeComparedNode is WaitNode)
				{
					return false;
				}

				// turn off in the 'Select left path to compare', 'Select right path to compare' states
				return (activeComparedNode != null && !String.IsNullOrEmpty(activeComparedNode.Name));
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
				return Strings.CreateFolderDescription;
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns><b>true</b> if action has been successfully executed; otherwise, <b>false</b>.</returns>
		public bool Execute(params object[] args)
		{
			FolderComparerResult comparerResult = null;

			if (this._compareControl.GetNodeDataInActiveSource().Count > 0)
			{
				comparerResult = this._compareControl.GetNodeDataInActiveSource()[0].GetResult();

				// A selected file is replaced by its parent, so the new folder goes beside the
				// file; with no selection null is passed to the controller.
				if (!comparerResult.IsFolder)
					comparerResult = comparerResult.Parent;
			}

			return this._compareControl.Controller.CreateFolderIn(comparerResult, this._compareControl.IsSourcePanelActive);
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
				return Strings.CreateFolderCaption;
			}
		}
		#endregion
	}
}
