namespace Devart.FolderCompare
{
	using System.Collections.Generic;

	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Copy to the left panel... action.
	/// </summary>
	public class CopyToLeftAction : MergeAction, ICaptionProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CopyToLeftAction"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="compareControl">The compare control.</param>
		public CopyToLeftAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
			: base(serviceProvider, compareControl)
		{
			// Items only in the source have nothing to bring to the left, so that state is not
			// supported.
			this.SupportedStates.Remove(ComparisonState.OnlyInSource);
		}

		/// <summary>
		/// Gets the active nodes data.
		/// </summary>
		/// <returns>The active nodes.</returns>
		internal override List<ComparisonResultView> GetItemsToMerge()
		{
			List<ComparisonResultView> data = this.CompareControl.GetTargetNodes();
			// With nothing selected in the target panel, a single source selection is reused with
			// its swapped flag inverted.
			if (data.Count == 0)
			{
				List<ComparisonResultView> targetData = this.CompareControl.GetSourceNodes();
				if (targetData.Count == 1)
				{
					data = new List<ComparisonResultView>(new ComparisonResultView[] { new ComparisonResultView(targetData[0].GetResult(), !targetData[0].IsSwapped()) });
				}
			}
			return data;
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
				return Strings.CopyToLeftPanelCaption;
			}
		}
		#endregion
	}
}
