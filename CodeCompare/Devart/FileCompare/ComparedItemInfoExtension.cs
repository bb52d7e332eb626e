/*
 * Converts a ComparedItemInfo into a ComparedFile, copying its properties and conflict blocks.
 */
using System;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  public static class ComparedItemInfoExtension
  {
    public static ComparedFile ConvertToComparedFile(this ComparedItemInfo itemInfo)
    {
      ComparedItemType type = itemInfo.Type;
      // Folder items get the text file type; every other type is kept.
      if (type == ComparedItemType.Folder)
        type = ComparedItemType.TextFile;
      ComparedFile comparedFile = new ComparedFile(itemInfo.FileName, itemInfo.Title, itemInfo.LangExt, type,
        itemInfo.IsTempFile, itemInfo.OriginalFilePath, itemInfo.RepositoryFilePath, itemInfo.Revision, itemInfo.InitialLine);
      foreach (ConflictBlock block in itemInfo.ConflictBlocks)
        comparedFile.ConflictBlocks.Add(block);
      return comparedFile;
    }
  }
}
