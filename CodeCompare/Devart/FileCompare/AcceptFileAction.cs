/*
 * Accepts the compared file of one type and closes the compare document. Execute saves that file's
 * editor when a unit shows it, passes the file to the control, then asks the document to close
 * silently; if closing is refused, the acceptance is reset with null and false is returned.
 */
using System;
using System.Globalization;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	public abstract class AcceptFileAction : IAction, IVisibleAction
	{
		readonly FileCompareControl compareControl;
		ComparedItemType fileType;

		public AcceptFileAction(FileCompareControl compareControl, ComparedItemType fileType)
		{
			this.compareControl = compareControl;
			this.fileType = fileType;
		}

		public bool Enabled
		{
			get { return compareControl.GetComparedFile(fileType) != null; }
		}

		public bool Visible
		{
			get { return Enabled; }
		}

		public string Description
		{
			get
			{
				return String.Format(CultureInfo.InvariantCulture, Devart.FileCompare.Resources.Strings.AcceptType, fileType);
			}
		}

		public bool Execute(params object[] args)
		{
			ComparedFile result = GetCurrentComparedFile();
			if (result != null)
			{
				IFileCompareDocument document = compareControl.GetService<IFileCompareDocument>();
				if (document != null)
				{
					compareControl.AcceptFile(result);
					if (document.CloseSilently())
					{
						return true;
					}
					else
					{
						compareControl.AcceptFile(null);
					}
				}
			}
			return false;
		}

		ComparedFile GetCurrentComparedFile()
		{
			// The first unit holding this file type decides the outcome: unless its editor can be
			// saved and the save succeeds, nothing is accepted. With no such unit, the control's
			// file is used without saving.
			foreach (FileCompareUnit item in compareControl.UnitsContainer)
			{
				if (item != null && item.ComparedFile.Type == fileType)
				{
					ISavableEditor unitEditor = item.Editor as ISavableEditor;
					if (unitEditor != null && unitEditor.Save(false))
						return item.ComparedFile;

					return null;
				}
			}
			return compareControl.GetComparedFile(fileType);
		}
	}
}
