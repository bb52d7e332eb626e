using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// File operations of a folder comparison: copy between the sides or to another folder,
	/// create, rename and delete, each through the side's file-system provider. Failures are
	/// collected by the log and shown together; the comparison is run again afterwards.
	/// </summary>
	public sealed class FolderCompareController
	{
		private readonly FolderCompareControl _control;

		internal FolderCompareController(FolderCompareControl control)
		{
			_control = control;
		}

		private ILogService Log
		{
			get { return _control.LogService; }
		}

		/// <summary>
		/// True when the node is still on disk on its side.
		/// </summary>
		public bool ValidateCompareItem(bool isSource, CompareNode node, bool showMessage)
		{
			IFileSystemOperations fileSystem = _control.GetFileSystem(isSource);
			return node != null && fileSystem != null && fileSystem.Exists(node);
		}

		public void ExpandAllInActiveSource()
		{
			_control.CompareResultTreeView.ExpandAll();
		}

		public void SwapFolders()
		{
			_control.SwapFolders();
		}

		#region Copy

		/// <summary>
		/// Copies each item from the side its view shows to the other side: a file is
		/// overwritten, a folder is created and its content copied. Unless selectedItems is set,
		/// identical files are left alone.
		/// </summary>
		internal bool Merge(List<ComparisonResultView> items, bool selectedItems)
		{
			bool done = true;
			foreach (ComparisonResultView item in items)
			{
				bool toTarget = item.IsSwapped();
				done &= MergeResult(item.GetResult(), toTarget, selectedItems);
			}
			FinishOperation();
			return done;
		}

		private bool MergeResult(FolderComparerResult result, bool toTarget, bool selectedItems)
		{
			CompareNode node = result.GetNode(toTarget);
			if (node == null)
			{
				return true;
			}
			IFileSystemOperations from = _control.GetFileSystem(toTarget);
			IFileSystemOperations to = _control.GetFileSystem(!toTarget);
			NodePath path = NodePath.FromNode(node);
			if (!result.IsFolder)
			{
				return (selectedItems || result.State != ComparisonState.Identical) ? CopyFile(from, path, to, path) : true;
			}

			bool done = path.IsEmpty || to.Exists(path, true) || to.TryCreate(path, true);
			foreach (FolderComparerResult child in result)
			{
				done &= MergeResult(child, toTarget, selectedItems);
			}
			return done;
		}

		/// <summary>
		/// Copies the active side's items into another folder. Relative keeps the path under the
		/// compared folder, Base puts it under the compared folder's name, None keeps the whole
		/// path from the root.
		/// </summary>
		internal void CopyTo(List<ComparisonResultView> items, string targetFolder, StructureCopyMode copyMode)
		{
			bool isSource = _control.IsSourcePanelActive;
			IFileSystemOperations from = _control.GetFileSystem(isSource);
			IFileSystemOperations to = DiffLogProviders.CreateFileSystemOperations(targetFolder);
			string baseFolder = isSource ? _control.SourceFolder : _control.TargetFolder;
			foreach (ComparisonResultView item in items)
			{
				CompareNode node = item.GetResult().GetNode(isSource);
				if (node == null)
				{
					continue;
				}
				NodePath path = NodePath.FromNode(node);
				NodePath targetPath = path;
				if (copyMode != StructureCopyMode.Relative)
				{
					string prefix = copyMode == StructureCopyMode.Base
						? Path.GetFileName(baseFolder.TrimEnd('\\', '/'))
						: Path.GetFullPath(baseFolder).Substring(Path.GetPathRoot(Path.GetFullPath(baseFolder)).Length).TrimEnd('\\', '/');
					targetPath = PrefixPath(prefix, path);
				}
				CopyNode(from, path, to, targetPath, node);
			}
			FinishOperation();
		}

		private static NodePath PrefixPath(string prefix, NodePath path)
		{
			NodePath result = path.Subpath(0, 0);
			foreach (string part in prefix.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				result = NodePath.Combine(result, part);
			}
			foreach (string part in path.Parts)
			{
				result = NodePath.Combine(result, part);
			}
			return result;
		}

		private bool CopyNode(IFileSystemOperations from, NodePath fromPath, IFileSystemOperations to, NodePath toPath, CompareNode node)
		{
			IFolderNode folder = node as IFolderNode;
			if (folder == null)
			{
				return CopyFile(from, fromPath, to, toPath);
			}
			bool done = toPath.IsEmpty || to.Exists(toPath, true) || to.TryCreate(toPath, true);
			foreach (CompareNode child in folder.Children)
			{
				done &= CopyNode(from, NodePath.Combine(fromPath, child.Name), to, NodePath.Combine(toPath, child.Name), child);
			}
			return done;
		}

		/// <summary>
		/// Copies a file's content, then its time stamp and attributes. A read-only target is
		/// overwritten only when the user agrees.
		/// </summary>
		private bool CopyFile(IFileSystemOperations from, NodePath fromPath, IFileSystemOperations to, NodePath toPath)
		{
			if (!to.Exists(toPath, false) && !to.TryCreate(toPath, false))
			{
				return false;
			}
			using (Stream source = from.OpenRead(fromPath))
			{
				if (source == null)
				{
					return false;
				}
				bool cancelled;
				using (Stream target = to.OpenFile(toPath, FileAccess.Write, AskUnlock, out cancelled))
				{
					if (target == null)
					{
						return false;
					}
					target.SetLength(0);
					source.CopyTo(target);
				}
			}
			FileStamp stamp = new FileStamp();
			if (from.TryGetStamp(fromPath, ref stamp))
			{
				to.TrySetStamp(toPath, stamp);
			}
			return true;
		}

		private OperationStatus AskUnlock(string path)
		{
			IMessageService messageService = _control.MessageService;
			return messageService != null && messageService.ShowPromptOkCancel(path, null) ? OperationStatus.OK : OperationStatus.Cancel;
		}

		#endregion

		#region Create, rename, delete

		/// <summary>
		/// Makes a new folder with a free name in the given folder (the compared folder for null)
		/// on one side.
		/// </summary>
		public bool CreateFolderIn(FolderComparerResult parent, bool isSource)
		{
			FolderComparerResult folder = parent ?? _control.CompareResult;
			CompareNode node = folder != null ? folder.GetNode(isSource) : null;
			IFileSystemOperations fileSystem = _control.GetFileSystem(isSource);
			if (node == null || fileSystem == null)
			{
				return false;
			}
			NodePath path = NodePath.FromNode(node);
			string name = fileSystem.ResolvePath(path, Strings.NewFolderName);
			bool created = fileSystem.TryCreate(NodePath.Combine(path, name), true);
			FinishOperation();
			return created;
		}

		/// <summary>
		/// Renames a node on one side; true when the name changed on disk.
		/// </summary>
		internal bool Rename(CompareNode node, bool isSource, string newName)
		{
			IFileSystemOperations fileSystem = _control.GetFileSystem(isSource);
			NodePath path = NodePath.FromNode(node);
			bool renamed = fileSystem.TryRename(path, NodePath.Combine(NodePath.GetParentPath(path), newName), node is IFolderNode);
			FinishOperation();
			return renamed;
		}

		/// <summary>
		/// Sends the items of one side to the trash.
		/// </summary>
		internal bool DeleteNodes(List<ComparisonResultView> items, bool isSource)
		{
			IFileSystemOperations fileSystem = _control.GetFileSystem(isSource);
			bool deleted = true;
			foreach (ComparisonResultView item in items)
			{
				CompareNode node = item.GetResult().GetNode(isSource);
				if (node != null && node.ParentNode != null)
				{
					deleted &= fileSystem.TryDelete(NodePath.FromNode(node), node is IFolderNode, true);
				}
			}
			FinishOperation();
			return deleted;
		}

		#endregion

		/// <summary>
		/// Reads the nodes of a result from disk again and checks their state anew.
		/// </summary>
		internal void RefreshResult(FolderComparerResult result)
		{
			ClearInfo(result, _control.GetSourceFileSystem() as INodeInfoProvider, true);
			ClearInfo(result, _control.GetTargetFileSystem() as INodeInfoProvider, false);
			_control.Engine.Refresh(result);
		}

		private static void ClearInfo(FolderComparerResult result, INodeInfoProvider provider, bool isSource)
		{
			CompareNode node = result.GetNode(isSource);
			if (node != null && provider != null)
			{
				provider.ClearInfo(node);
			}
			foreach (FolderComparerResult child in result)
			{
				ClearInfo(child, provider, isSource);
			}
		}

		/// <summary>
		/// Shows what went wrong, then compares again so the trees show the disk as it is now.
		/// </summary>
		private void FinishOperation()
		{
			Log.ShowMessages(true);
			_control.StartComparison();
		}
	}
}
