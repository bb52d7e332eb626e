/*
 * Keeps at most one FileSystemWatcher per pane, watching only that pane's file name in its folder
 * and only for name changes. Each rename is passed back to the pane through SafeInvoker with the
 * pane's compare control.
 */
using System.Collections.Generic;
using System.IO;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Watches the files of the panes in the app and tells a pane when its file is renamed.
	/// </summary>
	public sealed class StudioFileObserver : IFileObserver
	{
		private readonly Dictionary<FileCompareUnit, FileSystemWatcher> watchers = new Dictionary<FileCompareUnit, FileSystemWatcher>();

		public void Subscribe(FileCompareUnit unit)
		{
			// Removing the old watcher first stops the dictionary Add below from throwing when a
			// pane subscribes again.
			Unsubscribe(unit);
			string file = unit.ComparedFile.File;
			string folder = string.IsNullOrEmpty(file) ? null : Path.GetDirectoryName(file);
			// A pane with no file, or whose folder is missing, gets no watcher, so its renames are
			// not reported.
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				return;
			FileSystemWatcher watcher = new FileSystemWatcher(folder, Path.GetFileName(file));
			watcher.NotifyFilter = NotifyFilters.FileName;
			watcher.Renamed += delegate(object sender, RenamedEventArgs e)
			{
				SafeInvoker.Invoke(unit.CompareControl, delegate { unit.NameChanged(e.OldFullPath, e.FullPath); });
			};
			watcher.EnableRaisingEvents = true;
			this.watchers.Add(unit, watcher);
		}

		public void Unsubscribe(FileCompareUnit unit)
		{
			FileSystemWatcher watcher;
			if (this.watchers.TryGetValue(unit, out watcher))
			{
				watcher.Dispose();
				this.watchers.Remove(unit);
			}
		}
	}
}
