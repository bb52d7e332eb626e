namespace Devart.CodeCompare.Vs
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Windows.Forms;

  using Devart.Common;
  using Devart.FileCompare;
  using Devart.Shell;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;
  using EnvDTE;

  /// <summary>
  /// Represents drag and drop service.
  /// </summary>
  public class VsDragDropService : DragDropService
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="VsDragDropService"/> class.
    /// </summary>
    public VsDragDropService() : base()
    {
    }

    protected override IDropTarget CreateDropTarget(FileCompareControl compControl, ITextEditor editor, Boolean isDragDenied)
    {
      return new VsDropTarget(compControl, editor, isDragDenied);
    }

    /// <summary>
    /// Represents target for drag-n-drop data.
    /// </summary>
    protected class VsDropTarget : DropTarget
    {
      /// <summary>
      /// Initializes a new instance of the <code>VsDropTarget</code> type.
      /// </summary>
      /// <param name="compControl"><see cref="FileCompareControl"/>.</param>
      /// <param name="editor"><see cref="ITextEditor"/>.</param>
      /// <param name="isDragDenied">Determines whether the drag-n-drop is allowed.</param>
      public VsDropTarget(FileCompareControl compControl, ITextEditor editor, Boolean isDragDenied) : base(compControl, editor, isDragDenied)
      {
      }

      /// <summary>
      /// Gets list of files to be compared from drag-n-drop data.
      /// </summary>
      /// <param name="data">Data to be dropped.</param>
      /// <returns>List of files.</returns>
      protected override StringCollection GetFileList(IDataObject data)
      {
        StringCollection fileList = base.GetFileList(data);
        // Only used when the base found no file list and the IDE automation object exists;
        // otherwise the base result, possibly null, is returned unchanged.
        if ((fileList == null) && (VsUtils.DTE != null))
        {
          fileList = new StringCollection();
          List<String> textFileList = new List<string>();
          MemoryStream stream = null;
          if (Array.Exists(data.GetFormats(), (e) => e == CodeCompareFormat.Formats.VsStgMedium))
          {
            stream = (MemoryStream)data.GetData(CodeCompareFormat.Formats.VsStgMedium);
          }
          else if (Array.Exists(data.GetFormats(), (e) => e == CodeCompareFormat.Formats.VsStgMediumHierarchy))
          {
            stream = (MemoryStream)data.GetData(CodeCompareFormat.Formats.VsStgMediumHierarchy);
          }
          if (stream != null)
          {
            Byte[] b = new Byte[stream.Length];
            stream.Read(b, 0, (int)stream.Length);
            String[] values = Encoding.Unicode.GetString(b).Split('|');
            // Pieces are read in pairs after the first: values[i - 1] is a project unique name and
            // values[i] a file path. For "a|P.csproj|C:\x.cs", i = 2 pairs "P.csproj" with
            // "C:\x.cs"; a trailing unpaired piece is ignored.
            for (int i = 2; i < values.Length; i += 2)
            {
              // Each piece is cut at its first NUL character, so any trailing terminator or
              // padding is dropped.
              String uniqueName = values[i - 1].Split('\0')[0];
              String fileName = values[i].Split('\0')[0];
              try
              {
                // Projects inside solution folders are searched as well; when no project matches,
                // just this pair is skipped.
                Project project = ((_Solution) VsUtils.DTE.Solution).Projects.OfType<Project>().Select(
                  (e) => FindProject(e, uniqueName)).FirstOrDefault((e) => e != null);

                if (project == null)
                  continue;

                // Matching uses the file name only, so with duplicate names in different folders
                // the first one found depth-first wins.
                ProjectItem item = GetProjectItem(project.ProjectItems, Path.GetFileName(fileName));
                if (item != null)
                {
                  // An item without an IsOpen property is treated as closed.
                  if (item.Properties.OfType<Property>().Count(e => e.Name == "IsOpen") > 0)
                  {
                    if (!(Boolean)item.Properties.OfType<Property>().First(e => e.Name == "IsOpen").Value)
                      textFileList.Add(fileName);
                  }
                  else
                    textFileList.Add(fileName);
                }
              }
              catch
              {
              }
            }

            // Only paths that exist on disk are kept, so the result can be an empty collection
            // rather than null.
            foreach (String file in textFileList)
              if (File.Exists(file))
                fileList.Add(file);
            stream.Dispose();
          }
        }
        return fileList;
      }

      /// <summary>
      /// Check the correctness of the passed parameters.
      /// </summary>
      /// <param name="fileList">List of files.</param>
      /// <returns>Following value is returned: <code>False</code> if parameters are not correct, otherwise, <code>True</code></returns>
      protected override Boolean ValidateFileList(StringCollection fileList)
      {
        // Files are opened one by one, and the first refusal stops the loop, leaving earlier files
        // already opened.
        foreach (String fileName in fileList)
        {
          // In the CodeCompare, the same file cannnot be opened for comparison twice.
          if (CompareControl.IsFileAlreadyOpened(fileName))
          {
            ((TextCompareControl)CompareControl).GetService<IMessageService>().ShowMessage(Strings.TheSameFile, MessageBoxIcon.Exclamation);
            return false;
          }
          if (!VsDocumentUtils.OpenDocument(fileName))
            return false;
        }
        // The base checks run only after every file has passed.
        return base.ValidateFileList(fileList);
      }

      private Project FindProject(Project project, String uniqueName)
      {
        if (project == null)
          return null;
        if (project.UniqueName == uniqueName)
          return project;
        if (project.ProjectItems != null)
        {
          foreach (Object item in project.ProjectItems)
          {
            ProjectItem projectItem = item as ProjectItem;
            if (projectItem != null)
            {
              Project result = FindProject(projectItem.SubProject, uniqueName);
              if (result != null)
                return result;
            }
          }
        }
        return null;
      }

      private ProjectItem GetProjectItem(ProjectItems items, String name)
      {
        foreach (Object item in items)
        {
          ProjectItem projectItem = item as ProjectItem;
          if (projectItem != null)
          {
            if (String.Equals(projectItem.Name, name, StringComparison.CurrentCultureIgnoreCase))
              return projectItem;
            if ((projectItem.ProjectItems != null) && (projectItem.ProjectItems.Count > 0))
            {
              ProjectItem result = GetProjectItem(projectItem.ProjectItems, name);
              if (result != null)
                return result;
            }
          }
        }
        return null;
      }
    }
  }
}
