using System;
using System.IO;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Opens a new file comparison: its arguments are put under the moniker of the new document,
	/// and the document is opened through the file comparison factory, whose view takes them.
	/// </summary>
	public class StudioCreateFileCompareAction : IAction
	{
		private static int documentCount;

		public StudioCreateFileCompareAction()
		{
		}

		public virtual bool Enabled
		{
			get { return true; }
		}

		public string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			ComparedArgs comparedArgs = CreateDefaultArgs();
			string moniker = CreateMoniker();
			ComparedArgsMap.Instance[moniker] = comparedArgs;
			try
			{
				return ServiceManager.Documents.OpenDocument(moniker, typeof(FileCompareDocumentFactory).GUID, true) != null;
			}
			finally
			{
				// The view takes the arguments; when no view was made they must not stay behind.
				ComparedArgsMap.Instance.Remove(moniker);
			}
		}

		/// <summary>Two empty panes; the files are chosen in their path boxes.</summary>
		protected virtual ComparedArgs CreateDefaultArgs()
		{
			return new ComparedArgs(null, string.Empty, ComparisonLayout.Auto, new ComparedFile[] { new ComparedFile(), new ComparedFile() });
		}

		/// <summary>
		/// A rooted, unique name whose extension is the one the file comparison factory accepts.
		/// </summary>
		private static string CreateMoniker()
		{
			documentCount++;
			return Path.Combine(Path.GetTempPath(), "FileComparison" + documentCount + "." + StringLookup.hn(-326490787));
		}
	}
}
