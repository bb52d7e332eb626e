namespace Devart.FolderCompare
{
	using System.Collections.Generic;

	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Copy to the right panel action.
	/// </summary>
	public class CopyToRightAction : MergeAction, ICaptionProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CopyToRightAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public CopyToRightAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
			: base(serviceProvider, compareControl)
		{
			// Items only in the target have nothing to bring to the right, so that state is not
			// supported.
			this.SupportedStates.Remove(ComparisonState.OnlyInTarget);
		}

		/// <summary>
		/// Gets the active nodes data.
		/// </summary>
		/// <returns>The active nodes.</returns>
		internal override List<ComparisonResultView> GetItemsToMerge()
		{
			List<ComparisonResultView> nodesData = this.CompareControl.GetSourceNodes();
			// With nothing selected in the source panel, a single target selection is reused with
			// its swapped flag inverted.
			if (nodesData.Count == 0)
			{
				List<ComparisonResultView> targetData = this.CompareControl.GetTargetNodes();
				if (targetData.Count == 1)
				{
					nodesData = new List<ComparisonResultView>(new ComparisonResultView[] { new ComparisonResultView(targetData[0].GetResult(), !targetData[0].IsSwapped()) });
				}
			}
			return nodesData;
		}

		/// <summary>
		/// Gets a value indicating whether the action allows merging.
		/// </summary>
		/// <returns><b>true</b>.</returns>
		internal override bool ShouldMergeToRight()
		{
			return true;
		}

		#region ICaptionProvider Members

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public string Caption
		{
			get
			{
				return Strings.CopyToRightPanelCaption;
			}
		}
		#endregion
	}
}
