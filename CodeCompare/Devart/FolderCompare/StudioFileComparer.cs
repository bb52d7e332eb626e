using System;
using System.IO;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Opens a pair from a folder comparison inside the application: two files in a file
	/// comparison document, two folders in a new folder comparison.
	/// </summary>
	public sealed class StudioFileComparer : IFileComparer
	{
		public event EventHandler<FileComparisonCompletedEventArgs> ComparisonCompleted
		{
			add { }
			remove { }
		}

		public void Compare(string sourceFilePath, string targetFilePath, string sourceFileTitle, string targetFileTitle, bool isLeftFileTemp, bool isRightFileTemp)
		{
			if (Directory.Exists(sourceFilePath) && Directory.Exists(targetFilePath))
			{
				ServiceManager.GetService<IFolderCompareService>().Compare(null, sourceFilePath, targetFilePath, sourceFileTitle, targetFileTitle);
				return;
			}
			new FilePairCompareAction(new ComparedFile(sourceFilePath, sourceFileTitle, string.Empty, ComparedItemType.File, isLeftFileTemp),
				new ComparedFile(targetFilePath, targetFileTitle, string.Empty, ComparedItemType.File, isRightFileTemp)).Execute();
		}

		public void Dispose()
		{
		}
	}
}
