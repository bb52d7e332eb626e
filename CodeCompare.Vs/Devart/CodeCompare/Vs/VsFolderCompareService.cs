/*
 * Opens folder comparisons in Visual Studio and shows the folder comparison options page. Compare
 * shows an already open pane for the same two folders if one exists, and otherwise runs
 * VsCreateFolderCompareAction with both folders and their titles. Any exception goes to
 * VsOperationFailedProvider and makes Compare return false.
 */
using System;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.CodeCompare;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

namespace Devart.CodeCompare.Vs
{
	[Guid(GuidString)]
	[ComVisible(true)]
	public class VsFolderCompareService : IFolderCompareService
	{
		public const string GuidString = "CFC519F7-265A-47d0-815C-ACFD9155E4F5";
		private readonly IocServiceProvider serviceProvider;

		public VsFolderCompareService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public bool Compare(CodeCompareCloseHandler closeHandler, string folderPath1, string folderPath2, string title1, string title2)
		{
			try
			{
				CodeCompareUtils.ShowStudio();

				var actionService = serviceProvider.Resolve<IActionService>();

				var window = VsDocumentUtils.FindFolderCompareWindowPane(folderPath1, folderPath2);
				// Reusing a pane shows the one found for the two paths and still returns true.
				if (window != null)
					window.Show();
				else
				{
					var args = new Devart.FolderCompare.ComparedArgs(closeHandler, new Devart.FolderCompare.ComparedFolder(folderPath1, title1), new Devart.FolderCompare.ComparedFolder(folderPath2, title2));
					var createFolderCompareAction = actionService.GetAction<VsCreateFolderCompareAction>();
					createFolderCompareAction.Execute(args);
				}

				return true;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}

			return false;
		}
		
		public void ShowOptionDialog(string navigateTo)
		{
			var package = serviceProvider.TryResolve<Package>();
			// The page opens only when a Package resolves; otherwise the call does nothing.
			if (package != null)
				package.ShowOptionPage(typeof(OptionsPageFolderComparison));
		}
	}
}
