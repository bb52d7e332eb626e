/*
 * Reports whether a compare unit's file is new by asking VsDocumentUtils about that opened file.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsStudioFilesHelper : IStudioFilesHelper
  {
    public bool IsFileNew(FileCompareUnit compareUnit)
    {
      return VsDocumentUtils.IsOpenedFileNew(compareUnit.ComparedFile.File);
    }
  }
}
