/*
 * Opens file comparisons in Visual Studio on request. Compare gathers the paths of items whose
 * Type is not None and reuses an open compare pane holding the same files if VsDocumentUtils finds
 * one. Otherwise it runs VsCreateFileCompareAction with those items; failures go to
 * VsOperationFailedProvider and yield false. The constructor also keeps the diff tag color in step
 * with the ModifiedColor option, refreshing it on color-provider and option changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.CodeCompare;
using IServiceProvider = System.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
	[Guid(GuidString)]
	[ComVisible(true)]
	public class VsFileCompareService : IFileCompareService
	{
		public const string GuidString = "5BF640E5-5242-4467-A078-68DFFE63F4A7";
		private readonly IocServiceProvider serviceProvider;

		public VsFileCompareService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;

			serviceProvider.Resolve<ColorProvider>().Changed += ColorProviderChanged;
			GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged += CompareOptionsChanged;
			// The color is applied once now, so it is correct before either event fires.
			UpdateDiffTagColor();
		}

		public bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, bool noActivate, params ComparedItemInfo[] items)
		{
			try
			{
				CodeCompareUtils.ShowStudio();

				var actionService = serviceProvider.Resolve<IActionService>();

				var pathList = new List<string>();
				for (var i = 0; i < items.Length; i++)
				{
					// Items of type None are excluded both from this search and from the new
					// comparison below.
					if (items[i].Type != ComparedItemType.None)
						pathList.Add(items[i].FileName);
				}

				var paneWithSameFiles = VsDocumentUtils.FindFileCompareWindowPane(pathList.ToArray());

				if (paneWithSameFiles != null)
				{
					if (noActivate)
						paneWithSameFiles.Show();
					else
						paneWithSameFiles.Activate();
				}
				else
				{
					var files = new List<Devart.Shell.Compare.ComparedFile>();
					for (var i = 0; i < items.Length; i++)
					{
						if (items[i].Type != ComparedItemType.None)
							files.Add(items[i].ConvertToComparedFile());
					}
					var args = new Devart.Shell.Compare.ComparedArgs(closeHandler, sourceControl, comparisonLayout, noActivate, files.ToArray());
					var createFileCompareAction = actionService.GetAction<VsCreateFileCompareAction>();
					createFileCompareAction.Execute(args);
				}

				return true;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}

			return false;
		}

		private void CompareOptionsChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			// Any compare option change refreshes the color, not only ModifiedColor.
			UpdateDiffTagColor();
		}

		private void ColorProviderChanged(object sender, EventArgs e)
		{
			UpdateDiffTagColor();
		}

		/// <summary>
		/// Reads the current options on each call, so the latest ModifiedColor is used.
		/// </summary>
		private void UpdateDiffTagColor()
		{
			var options = GlobalServices.OptionsStorage.GetOptions<CompareOptions>();
			DiffTagManager.UpdateColor(options.ModifiedColor);
		}
	}
}
