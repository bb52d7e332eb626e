using System.IO;
using Devart.Common;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsStudioFilesHelper : IStudioFilesHelper
  {
    public VsStudioFilesHelper()
    {
    }

    /// <summary>
    /// Answers from VsDocumentUtils.IsOpenedFileNew for the compared file.
    /// </summary>
    public bool IsFileNew(FileCompareUnit compareUnit)
    {
      return VsDocumentUtils.IsOpenedFileNew(compareUnit.ComparedFile.File);
    }
  }
}
