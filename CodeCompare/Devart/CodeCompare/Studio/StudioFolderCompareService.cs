using System;
using System.IO;
using Devart.FolderCompare;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Opens folder comparisons as documents: the two folders are left in ComparedArgsMap under
	/// a new document moniker, and the folder comparison factory opens the document, whose view
	/// takes them from there.
	/// </summary>
	internal sealed class StudioFolderCompareService : IFolderCompareService
	{
		public bool Compare(CodeCompareCloseHandler closeHandler, string folderPath1, string folderPath2, string title1, string title2)
		{
			// The factory takes monikers that are rooted paths ending in its document type.
			string moniker = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + StringLookup.hn(-326490764).ToLower());
			Devart.FolderCompare.ComparedArgsMap.Instance.Add(moniker, new Devart.FolderCompare.ComparedArgs(closeHandler,
				new ComparedFolder(folderPath1 ?? string.Empty, title1), new ComparedFolder(folderPath2 ?? string.Empty, title2)));
			try
			{
				return ServiceManager.Documents.OpenDocument(moniker, typeof(TextCompareDocumentFactory).GUID, false) != null;
			}
			finally
			{
				Devart.FolderCompare.ComparedArgsMap.Instance.Remove(moniker);
			}
		}

		/// <summary>Opens the options dialog at the folder comparison page.</summary>
		public void ShowOptionDialog(string navigateTo)
		{
			ServiceManager.Options.ShowOptionsDialog(typeof(OptionsPageFolderComparison));
		}
	}
}
