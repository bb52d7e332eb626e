using System;
using System.IO;
using Devart.FileCompare;
using Devart.Shell.Compare;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Opens a new file comparison: its arguments are put under the moniker of the new document,
	/// and the document is opened through the file comparison factory, whose view takes them.
	/// </summary>
	public class StudioCreateFileCompareAction : CreateFileCompareAction
	{
		private static int documentCount;

		private IDocument openedDocument;

		public StudioCreateFileCompareAction()
		{
		}

		/// <summary>
		/// A rooted, unique name whose extension is the one the file comparison factory accepts.
		/// </summary>
		protected override string GenerateMoniker()
		{
			documentCount++;
			return Path.Combine(Path.GetTempPath(), "FileComparison" + documentCount + "." + StringLookup.hn(-326490787));
		}

		protected override void InstantiateDiffDoc(string docMoniker, ComparedArgs args)
		{
			try
			{
				openedDocument = ServiceManager.Documents.OpenDocument(docMoniker, typeof(FileCompareDocumentFactory).GUID, true);
			}
			finally
			{
				// The view takes the arguments; when no view was made they must not stay behind.
				ComparedArgsMap.Instance.Remove(docMoniker);
			}
		}

		protected override bool IsOpened(string docMoniker)
		{
			return openedDocument != null;
		}
	}
}
