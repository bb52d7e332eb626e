/*
 * Carries one FolderComparerResult, set in the constructor, as event data; TreeRoot returns it
 * unchanged.
 */
namespace Devart.FolderCompare
{
	using System;

	public class FCRefreshTreeCompletedEventArgs : EventArgs
	{
		private readonly FolderComparerResult _treeRoot;

		public FCRefreshTreeCompletedEventArgs(FolderComparerResult treeRoot)
		{
			this._treeRoot = treeRoot;
		}

		public FolderComparerResult TreeRoot
		{
			get
			{
				return this._treeRoot;
			}
		}
	}
}
