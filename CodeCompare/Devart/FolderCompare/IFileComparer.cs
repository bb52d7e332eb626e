/*
 * A disposable file comparer: Compare takes two paths, their titles and temp-file flags, and
 * results are reported through the ComparisonCompleted event.
 */
using System;

namespace Devart.FolderCompare
{
	public interface IFileComparer : IDisposable
	{
		event EventHandler<FileComparisonCompletedEventArgs> ComparisonCompleted;

		void Compare(
			string sourceFilePath,
			string targetFilePath,
			string sourceFileTitle,
			string targetFileTitle,
			bool isLeftFileTemp,
			bool isRightFileTemp);
	}
}
