/*
 * Provides static helpers that find an open compare document already showing given files or a
 * given folder pair, and that check file paths before a comparison starts. FindDocument scans
 * ServiceManager.Documents and returns the first document of the requested type that matches a
 * predicate, or null if none does. ValidateFiles reports problems through the IMessageService
 * taken from the static provider, so SetServiceProvider must be called first.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using Devart.Shell.TextEditor;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.FileCompare;
using Devart.Common.IoC;


internal sealed class FileValidator
{
	public FileValidator()
	{
	}
	public static void SetServiceProvider(IServiceProvider serviceProvider)
	{
		FileValidator.serviceProvider = serviceProvider;
	}
	internal static FileCompareDocument FindDocumentWithFiles(string[] files)
	{
		// A document matches when every requested path equals one of its compared paths; extra
		// compared paths do not prevent a match, and an empty array matches any such document.
		return FileValidator.FindDocument<FileCompareDocument>(files, delegate(FileCompareDocument document)
		{
			List<string> list = new List<string>(document.GetComparedFilePaths());
			bool result = true;
			string[] array = files;
			for (int i = 0; i < array.Length; i++)
			{
				string key = array[i];
				string text = list.Find((string comparedPath) => PathHelper.PathsAreEqual(comparedPath, key));
				result &= !string.IsNullOrEmpty(text);
			}
			return result;
		});
	}
	internal static FolderCompareEditor FindDocumentWithPair(string prefix, string postfix)
	{
		string path=prefix;
		string path2=postfix;
		// The pair matches in either order, so (A, B) also finds an editor whose source is B and
		// whose target is A.
		return FileValidator.FindDocument<FolderCompareEditor>(new string[]
		{
			prefix,
			postfix
		}, (FolderCompareEditor editor) => PathHelper.PathsAreEqual(editor.GetSourceFolder(), path) && PathHelper.PathsAreEqual(editor.GetTargetFolder(), path2) || PathHelper.PathsAreEqual(editor.GetTargetFolder(), path) && PathHelper.PathsAreEqual(editor.GetSourceFolder(), path2));
	}
	internal static bool ValidateSingleFile(string path)
	{
		ComparedFile comparedFile = new ComparedFile(path, string.Empty, string.Empty, ComparedItemType.File, false);
		return FileValidator.ValidateFiles(new ComparedFile[]
		{
			comparedFile
		});
	}
	/// <summary>
	/// A null or empty array throws. Entries with an empty File are dropped, and if none remain the
	/// result is true.
	/// </summary>
	internal static bool ValidateFiles(ComparedFile[] files)
	{
		if (files == null || files.Length == 0)
		{
			throw new ArgumentException(StringLookup.GetResourceString(-326487073));
		}
		List<ComparedFile> list = new List<ComparedFile>(files.Length);
		
		{
			foreach (ComparedFile comparedFile in files)
			{
				if (!string.IsNullOrEmpty(comparedFile.File))
				{
					list.Add(comparedFile);
				}
			}
		}
		if (list.Count == 0)
		{
			return true;
		}
		files = list.ToArray();
		IMessageService messageService = FileValidator.serviceProvider.GetService(typeof(IMessageService)) as IMessageService;
		foreach (ComparedFile comparedFile2 in files)
		{
			string errorMessage = string.Empty;
			if (!string.IsNullOrEmpty(comparedFile2.File) && !FileValidator.IsValidPath(comparedFile2.File, out errorMessage))
			{
				// The first path that Path.GetFullPath rejects shows that exception's message and
				// stops validation.
				messageService.ShowMessage(errorMessage, MessageBoxIcon.Hand);
				return false;
			}
		}
		int i;
		
		{
			// Each pair is compared with ordinal string equality, so ["x", "", "x"] is reduced to
			// ["x", "x"] and rejected, while "a.txt" and "A.txt" pass.
			for (i = 0; i < files.Length - 1; i++)
			{
				int num = i + 1;
				while (num < files.Length)
				{
					if (files[i].File == files[num].File)
					{
						messageService.ShowMessage(CodeCompareSR.MsgFliesAreTheSame, MessageBoxIcon.Exclamation);
						return false;
					}
					num++;
				}
			}
			return true;
		}
	}
	private static bool IsValidPath(string path, out string errorMessage)
	{
		errorMessage = null;
		try
		{
			Path.GetFullPath(path);
		}
		catch (Exception ex)
		{
			errorMessage = ex.Message;
			return false;
		}
		return true;
	}
	private static T FindDocument<T>(string[] paths, Predicate<T> match) where T : CompareDocumentBase
	{
		foreach (IDocument document in ServiceManager.Documents)
		{
			if (document is T && match((T)((object)document)))
			{
				return (T)((object)document);
			}
		}
		return default(T);
	}
	private static IServiceProvider serviceProvider;
}
