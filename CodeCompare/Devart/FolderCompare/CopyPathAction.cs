namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using Devart.Common;
	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Provide copying paths to clipboard.
	/// </summary>
	public class CopyPathAction : IAction, ICaptionProvider
	{
		private readonly IocServiceProvider _serviceProvider;
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyPathAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public CopyPathAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
		{
			this._serviceProvider = serviceProvider;
			this._compareControl = compareControl;
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="CopyPathAction"/> is enabled.
		/// </summary>
		/// <value><b>true</b> if enabled; otherwise, <b>false</b>.</value>
		public bool Enabled
		{
			get
			{
				bool result;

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
				result = activeComparedNode != null && !String.IsNullOrEmpty(activeComparedNode.Name);

				return result;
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
				return Strings.CopyPathDescription;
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

			// get the parent node from the single active node
			if (this._compareControl.GetNodeDataInActiveSource().Count > 0)
			{
				comparerResult = this._compareControl.GetNodeDataInActiveSource()[0].GetResult();
			}
			else
			{
				comparerResult = this._compareControl.CompareResult;
			}

			// get an active side, left or right
			bool isLeft = this._compareControl.IsSourcePanelActive;

			// select the activated node
			CompareNode activeComparedNode = isLeft ?
				comparerResult.SourceNode : comparerResult.TargetNode;

			if (!this._compareControl.Controller.ValidateCompareItem(isLeft, activeComparedNode, false))
				return false;

			string path = string.Empty;

			if (isLeft)
			{
				path = this._compareControl.SourceItemSource.GetText(NodePath.FromNode(activeComparedNode));
			}
			else
			{
				path = this._compareControl.TargetItemSource.GetText(NodePath.FromNode(activeComparedNode));
			}

			if (!String.IsNullOrEmpty(path))
			{

				try
				{
					// Copies with 10 retries 100 ms apart, since another process may hold the
					// clipboard.
					Clipboard.SetDataObject(path, true, 10, 100);
					return true;
				}
				catch (System.Runtime.InteropServices.ExternalException)
				{
				}
				catch (System.TimeoutException ex)
				{
					Tracer.WriteError(ex);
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
				return Strings.CopyPathCaption;
			}
		}
		#endregion
	}
}
