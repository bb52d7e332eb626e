/*
 * Holds the tree's shared images, loaded once from embedded resources when the type initializes.
 * Maps nodes, actions and merge-button states to indexes into image lists. Callers draw with the
 * returned index, and -1 means no image.
 */
using System.Drawing;
using System.Reflection;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;

internal static class TreeViewHelpers
{
	private static readonly Image _loonStateIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("FolderCompare.Resources.SyncLauncher.gif"));
	private static readonly Image _conflictResolutionIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("FolderCompare.Resources.InfoIcon.gif"));
	private static readonly ImageStrip _imageStrip = new ImageStrip(Assembly.GetExecutingAssembly().GetManifestResourceStream("FolderCompare.Resources.DiffLogStates2.png"), 14, 11);

	public static Image GetLoonStateIcon()
	{
		return _loonStateIcon;
	}

	public static Image GetConflictResolutionIcon()
	{
		return _conflictResolutionIcon;
	}

	public static ImageStrip GetImageStrip()
	{
		return _imageStrip;
	}

	/// <summary>
	/// Strip of 16x16 node images (folder closed/open, file, per state) added to each tree's
	/// image list.
	/// </summary>
	public static Image GetFolderImages()
	{
		// Returns a new blank 192x16 bitmap on every call, room for twelve 16-pixel images.
		return new Bitmap(16 * 12, 16);
	}

	/// <summary>
	/// Key of the action group the tree's context menu is built for.
	/// </summary>
	public static string GetContextMenuActionGroupKey()
	{
		return typeof(FCTreeListView).FullName;
	}

	public static int GetNodeImageIndex(Node node)
	{
		var nodeInfo = node.Tag as ComparisonResultView;
		if (nodeInfo != null)
		{
			// A result in the default state uses its own indexes: folders 4 closed and 5 open,
			// files 8.
			if (nodeInfo.GetResult().State == default(ComparisonState))
			{
				if (nodeInfo.IsFolder())
				{
					if (!node.Expanded)
						return 4;
					return 5;
				}
				return 8;
			}

			// Nodes that are OnlyInSource, or OnlyInTarget when swapped, get no image, the same
			// states that hide the expand button in FolderCellPainter.
			if (!nodeInfo.IsSwapped() && nodeInfo.GetResult().State == ComparisonState.OnlyInSource
				|| nodeInfo.IsSwapped() && nodeInfo.GetResult().State == ComparisonState.OnlyInTarget)
			{
				return -1;
			}

			// All other states: folders 0 closed and 1 open, files 6.
			if (nodeInfo.IsFolder())
			{
				if (!node.Expanded)
					return 0;
				return 1;
			}
			return 6;
		}

		return -1;
	}

	public static int GetActionImageIndex(IAction action, bool isActive)
	{
		// Checks run in order, so an action matching two listed types gets the first match's
		// index.
		if (action is CompareAction)
			return 0;
		if (action is CopyToLeftAction)
			return 2;
		if (action is MergeAllToLeftAction)
			return 6;
		if (action is CopyToRightAction)
			return 1;
		if (action is MergeAllToRightAction)
			return 5;
		if (action is OpenInExplorerAction)
			return 4;
		if (action is CopyToFolderAction)
			return 7;
		if (action is ShowOptionsAction)
			return 8;
		if (action is RefreshAction)
			return 9;
		if (action is DeleteAction)
			return 10;
		if (action is CreateFolderAction)
			return 11;
		return -1;
	}

	public static int GetMergeButtonImageIndex(MergeButtonState state, bool isLeft)
	{
		// Right-side buttons use the next three slots. For example, Pressed on the right gives 2 +
		// 3 = 5, and any unlisted state returns -1.
		int offset = isLeft ? 0 : 3;
		int index = -1;
		switch (state)
		{
			case MergeButtonState.Disabled:
				index = 0;
				break;
			case MergeButtonState.Normal:
				index = 1;
				break;
			case MergeButtonState.Pressed:
				index = 2;
				break;
		}

		if (index == -1)
			return -1;
		return index + offset;
	}
}
