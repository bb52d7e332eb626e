/*
 * Implements the folder-compare Compare command. It turns the current left and right panel
 * selections into at most two nodes, enables itself only when that pair makes sense, and on
 * Execute resolves each node to a file name and passes both to the control's FileComparer.
 * Enabled, Execute and Caption all call GetCompareData, so they share one set of pairing rules.
 * Each side remembers which panel its node came from, and that panel decides which item source and
 * which validation side are used.
 */
namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;

	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Compare action.
	/// </summary>
	public class CompareAction : IAction, ICaptionProvider
	{
		/// <summary>
		/// Pairs a node with the panel it came from; IsSource is true for the left panel and picks
		/// SourceItemSource over TargetItemSource.
		/// </summary>
		private sealed class CompareSide
		{
			private readonly CompareNode _node;
			private readonly bool _left;

			public CompareSide(CompareNode node, bool left)
			{
				// Nodes from GetCompareData are never null here, because CreateCompareData returns
				// null for a null node instead of building a side.
				this._node = node ?? throw new ArgumentNullException(Strings.NodeRef);
				this._left = left;
			}

			public CompareNode GetNode()
			{
				return this._node;
			}

			public bool IsSource()
			{
				return this._left;
			}
		}

		private readonly IocServiceProvider _serviceProvider;
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompareAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public CompareAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
		{
			this._serviceProvider = serviceProvider;
			this._compareControl = compareControl;
		}

		/// <summary>
		/// Pairing rules: one row on each panel gives the left row's SourceNode against the right
		/// row's TargetNode. For example, a.txt on the left and b.txt on the right gives a.txt
		/// against b.txt. One row on a single panel compares that row's own two nodes, and two rows
		/// on one panel compare those rows' nodes from that panel. Any other count, such as three
		/// rows or one plus two, leaves both outputs null.
		/// </summary>
		private void GetCompareData(out CompareSide sourceData, out CompareSide targetData)
		{
			sourceData = null;
			targetData = null;

			List<ComparisonResultView> sourceNodesData = this._compareControl.GetSourceNodes();
			List<ComparisonResultView> targetNodesData = this._compareControl.GetTargetNodes();

			if (sourceNodesData.Count == 1 && targetNodesData.Count == 1)
			{
				sourceData = this.CreateCompareData(sourceNodesData[0].GetResult().SourceNode, true);
				targetData = this.CreateCompareData(targetNodesData[0].GetResult().TargetNode, false);
			}
			else if (sourceNodesData.Count == 1 && targetNodesData.Count == 0)
			{
				// Either node of a single row may be null when the item exists on one side only,
				// which leaves that output null.
				sourceData = this.CreateCompareData(sourceNodesData[0].GetResult().SourceNode, true);
				targetData = this.CreateCompareData(sourceNodesData[0].GetResult().TargetNode, false);
			}
			else if (targetNodesData.Count == 1 && sourceNodesData.Count == 0)
			{
				sourceData = this.CreateCompareData(targetNodesData[0].GetResult().SourceNode, true);
				targetData = this.CreateCompareData(targetNodesData[0].GetResult().TargetNode, false);
			}
			else if (targetNodesData.Count == 2 && sourceNodesData.Count == 0)
			{
				// Both nodes come from the right panel, so both are flagged as non-source and
				// later resolved through TargetItemSource.
				sourceData = this.CreateCompareData(targetNodesData[0].GetResult().TargetNode, false);
				targetData = this.CreateCompareData(targetNodesData[1].GetResult().TargetNode, false);
			}
			else if (sourceNodesData.Count == 2 && targetNodesData.Count == 0)
			{
				sourceData = this.CreateCompareData(sourceNodesData[0].GetResult().SourceNode, true);
				targetData = this.CreateCompareData(sourceNodesData[1].GetResult().SourceNode, true);
			}
		}

		private CompareSide CreateCompareData(CompareNode node, bool leftData)
		{
			if (node == null)
				return null;
			return new CompareSide(node, leftData);
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="CompareAction"/> is enabled.
		/// </summary>
		/// <value><b>true</b> if enabled; otherwise, <b>false</b>.</value>
		public bool Enabled
		{
			get
			{
				if (!this._compareControl.ValidateCompareResult())
				{
					return false;
				}

				CompareSide sourceData = null;
				CompareSide targetData = null;
				this.GetCompareData(out sourceData, out targetData);

				// count of selected objects during scanning
				if (sourceData != null && sourceData.GetNode() is WaitNode || targetData != null && targetData.GetNode() is WaitNode)
				{
					return false;
				}

				// makes no sense to compare missing objects
				if (sourceData == null && targetData == null)
				{
					return false;
				}

				// no need to compare different nodes
				if (sourceData != null && targetData != null && (sourceData.GetNode() is FileNode) != (targetData.GetNode() is FileNode))
				{
					return false;
				}

				// One non-null side is enough to enable the action; Execute then passes an empty
				// string for the missing file name.
				return true;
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
				return Strings.CompareDescription;
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns><b>true</b> if action has been successfully executed; otherwise, <b>false</b>.</returns>
		public bool Execute(params object[] args)
		{
			CompareSide sourceData = null;
			CompareSide targetData = null;
			this.GetCompareData(out sourceData, out targetData);

			// When no FileComparer is set, nothing is validated or resolved and the action returns
			// false.
			if (this._compareControl.FileComparer != null)
			{
				if (sourceData != null)
				{
					if (!this._compareControl.Controller.ValidateCompareItem(sourceData.IsSource(), sourceData.GetNode(), false))
						return false;
				}
				if (targetData != null)
				{
					if (!this._compareControl.Controller.ValidateCompareItem(targetData.IsSource(), targetData.GetNode(), false))
						return false;
				}

				// These flags are filled by GetFile and passed on as Compare's isLeftFileTemp and
				// isRightFileTemp arguments.
				bool isLeftStream = false;
				bool isRightStream = false;
				string sourceFileName = string.Empty;
				if (sourceData != null)
				{
					// A side goes through the item source of the panel it came from, not the slot
					// it fills, so two right-panel nodes both use TargetItemSource.
					sourceFileName = (sourceData.IsSource() ? this._compareControl.SourceItemSource : this._compareControl.TargetItemSource).GetFile(NodePath.FromNode(sourceData.GetNode()), out isLeftStream);
				}

				string targetFileName = string.Empty;
				if (targetData != null)
				{
					targetFileName = (targetData.IsSource() ? this._compareControl.SourceItemSource : this._compareControl.TargetItemSource).GetFile(NodePath.FromNode(targetData.GetNode()), out isRightStream);
				}

				// The initialization error is checked only for CodeCompareFileComparer; a
				// non-empty error shows a message box and stops the action.
				if (this._compareControl.FileComparer is CodeCompareFileComparer)
				{
					string initError = CodeCompareFileComparer.InitializationError;
					if (!String.IsNullOrEmpty(initError))
					{
						CustomMessageBox.Show(initError, Strings.CompareDescription, CustomMessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
						return false;
					}
				}

				// Let's compare
				try
				{
					// Titles are passed empty. With CommandLineFileComparer, true means only that
					// the comparison thread has started.
					this._compareControl.FileComparer.Compare(sourceFileName, targetFileName, string.Empty, string.Empty, isLeftStream, isRightStream);
					return true;
				}
				catch (Exception ex)
				{
					// The original exception is kept as InnerException of the wrapper.
					throw new Exception(Strings.ErrorWhileStartingFileComparer, ex);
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
				string caption = Strings.CompareCaptionCompareFiles;
				CompareSide sourceData = null;
				CompareSide targetData = null;
				this.GetCompareData(out sourceData, out targetData);
				// The folder caption is used when either side is a folder; when nothing could be
				// paired, the file caption stays.
				if (sourceData != null && sourceData.GetNode() is FolderNode || targetData != null && targetData.GetNode() is FolderNode)
				{
					caption = Strings.CompareCaptionCompareFolders;
				}

				return caption;
			}
		}
		#endregion
	}
}
