using System;
using System.IO;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Opens a pair from a folder comparison inside the application: two files in a file
	/// comparison, two folders in a new folder comparison.
	/// </summary>
	public sealed class FileCompareServiceComparer : IFileComparer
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
				GetService<IFolderCompareService>().Compare(null, sourceFilePath, targetFilePath, sourceFileTitle, targetFileTitle);
				return;
			}
			GetService<IFileCompareService>().Compare(null, null, ComparisonLayout.Auto, false,
				CreateItem(sourceFilePath, sourceFileTitle, isLeftFileTemp), CreateItem(targetFilePath, targetFileTitle, isRightFileTemp));
		}

		private static ComparedItemInfo CreateItem(string path, string title, bool isTemp)
		{
			ComparedItemInfo item = new ComparedItemInfo(ComparedItemType.File, path);
			item.Title = title;
			item.IsTempFile = isTemp;
			return item;
		}

		private static T GetService<T>() where T : class
		{
			T service = ServiceManager.TryGetService<T>() ?? GlobalServices.ServiceProvider.TryResolve<T>();
			if (service == null)
			{
				throw new InvalidOperationException(typeof(T).Name);
			}
			return service;
		}

		public void Dispose()
		{
		}
	}
}
