using System;
using System.Collections.Generic;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Opens the file comparisons the launcher asks for as new comparison documents; items of type
	/// None are left out. The close handler goes with the comparison and runs when it closes; false
	/// when the comparison could not be opened (the error is shown).
	/// </summary>
	internal sealed class StudioFileCompareService : IFileCompareService
	{
		public bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, bool noActivate, params ComparedItemInfo[] items)
		{
			var files = new List<ComparedFile>();
			foreach (ComparedItemInfo item in items)
			{
				if (item.Type != ComparedItemType.None)
					files.Add(item.ConvertToComparedFile());
			}
			var args = new ComparedArgs(closeHandler, sourceControl, comparisonLayout, files.ToArray()) { NoActivate = noActivate };
			try
			{
				return new OpenComparisonAction(args).Execute();
			}
			catch (Exception ex)
			{
				ServiceManager.HandleExceptionThreadSafe(this, ex);
			}
			return false;
		}

		/// <summary>
		/// The app's new-comparison action, opening the given files instead of empty panes.
		/// </summary>
		private sealed class OpenComparisonAction : StudioCreateFileCompareAction
		{
			private readonly ComparedArgs args;

			public OpenComparisonAction(ComparedArgs args)
			{
				this.args = args;
			}

			protected override ComparedArgs CreateDefaultArgs()
			{
				return this.args;
			}
		}
	}
}
