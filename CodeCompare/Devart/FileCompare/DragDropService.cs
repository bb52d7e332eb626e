using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;

namespace Devart.FileCompare
{
	/// <summary>
	/// Lets files be dropped onto a compared side's window (an OLE drop target per window handle):
	/// the first dropped file is loaded into that side.
	/// </summary>
	public class DragDropService
	{
		private readonly Dictionary<IntPtr, DropTargetAdapter> targets = new Dictionary<IntPtr, DropTargetAdapter>();

		public void RegisterTarget(IntPtr handle, FileCompareControl compControl, ITextEditor editor, bool isDragDenied)
		{
			DropTargetAdapter adapter = new DropTargetAdapter(CreateDropTarget(compControl, editor, isDragDenied));
			if (UnsafeNativeMethods.RegisterDragDrop(handle, adapter) == 0)
				targets[handle] = adapter;
		}

		public void RevokeTarget(IntPtr handle)
		{
			if (targets.Remove(handle))
				UnsafeNativeMethods.RevokeDragDrop(handle);
		}

		protected virtual IDropTarget CreateDropTarget(FileCompareControl compControl, ITextEditor editor, bool isDragDenied)
		{
			return new DropTarget(compControl, editor, isDragDenied);
		}

		/// <summary>Takes a drop of files on one side, unless that side may not be replaced.</summary>
		protected class DropTarget : IDropTarget
		{
			private readonly ITextEditor editor;
			private readonly bool isDragDenied;

			public DropTarget(FileCompareControl compControl, ITextEditor editor, bool isDragDenied)
			{
				this.CompareControl = compControl;
				this.editor = editor;
				this.isDragDenied = isDragDenied;
			}

			protected FileCompareControl CompareControl { get; private set; }

			public void OnDragEnter(DragEventArgs e)
			{
				e.Effect = !isDragDenied && GetFileList(e.Data) != null ? DragDropEffects.Copy : DragDropEffects.None;
			}

			public void OnDragOver(DragEventArgs e)
			{
				OnDragEnter(e);
			}

			public void OnDragLeave(EventArgs e)
			{
			}

			public void OnDragDrop(DragEventArgs e)
			{
				StringCollection fileList = isDragDenied ? null : GetFileList(e.Data);
				if (fileList == null || !ValidateFileList(fileList))
					return;
				foreach (FileCompareUnit unit in CompareControl.UnitsContainer)
					if (unit.Editor == editor)
						CompareControl.ActionService.GetAction<BrowseAction>().Execute(unit, fileList[0], false);
			}

			/// <summary>The dropped files, or null when the data holds none.</summary>
			protected virtual StringCollection GetFileList(IDataObject data)
			{
				string[] files = data.GetData(DataFormats.FileDrop) as string[];
				if (files == null || files.Length == 0)
					return null;
				StringCollection fileList = new StringCollection();
				fileList.AddRange(files);
				return fileList;
			}

			protected virtual bool ValidateFileList(StringCollection fileList)
			{
				return fileList.Count > 0;
			}
		}
	}
}
