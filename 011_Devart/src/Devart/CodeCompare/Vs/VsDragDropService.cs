/*
 * Resolves items dragged from the Visual Studio IDE, which carry no plain file list, into file
 * paths for a file compare control. VsDragDropService only supplies VsDropTarget. The target first
 * takes the base file list; only when that is null and the DTE automation object exists does it
 * read a custom drag stream as '|'-separated Unicode text of project/path pairs. Each pair's
 * project is searched for in the solution and the file is looked up by name; the path is kept
 * unless the item reports IsUntracked as true or the file is missing on disk. ValidateFileList
 * then rejects the drop if any file is already open or refused by VsDocumentUtils.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.CodeCompare.ComponentModel;
using System.Collections.Specialized;
using EnvDTE;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
  public class VsDragDropService : DragDropService
  {
    protected override IDropTarget CreateDropTarget(FileCompareControl compControl, ITextEditor editor, bool isDragDenied)
    {
      return new VsDropTarget(compControl, editor, isDragDenied);
    }

    protected class VsDropTarget : DropTarget
    {
      public VsDropTarget(FileCompareControl compControl, ITextEditor editor, bool isDragDenied)
        : base(compControl, editor, isDragDenied)
      {
      }

      protected override StringCollection GetFileList(IDataObject data)
      {
        // Get file list.
        StringCollection fileList = base.GetFileList(data);

        // When the base already found files, or DTE is null, the base result is returned
        // unchanged, even if it is null.
        if (fileList == null && VsUtils.DTE != null)
        {
          fileList = new StringCollection();
          List<String> tempFileList = new List<string>();
          MemoryStream projectStream = null;
          // If both formats are present, UniformResourceLocator wins and DragWindow is ignored.
          if (Array.Exists(data.GetFormats(), e => e == "UniformResourceLocator"))
          {
            projectStream = (MemoryStream)data.GetData("UniformResourceLocator");
          }
          else if (Array.Exists(data.GetFormats(), e => e == "DragWindow"))
          {
            projectStream = (MemoryStream)data.GetData("DragWindow");
          }
          if (projectStream != null)
          {
            byte[] bytes = new byte[projectStream.Length];
            projectStream.Read(bytes, 0, (int)projectStream.Length);
            string[] list = Encoding.Unicode.GetString(bytes).Split('|');
            // Pairs are read as (i-1, i) for even i, so with five elements i=2 pairs 1 and 2 and
            // i=4 pairs 3 and 4; element 0 is never used, and an unpaired last element is ignored.
            for (int i = 2; i < list.Length; i = i + 2)
            {
              // Only the text before the first NUL character is kept from each element.
              string projFileEx = list[i - 1].Split(new char[] { '\0' })[0];
              string filepath = list[i].Split(new char[] { '\0' })[0];
              // Any exception thrown during the DTE lookup drops only the current pair.
              try
              {
                // Projects inside solution folders are searched as well; with no match, only this
                // pair is skipped.
                Project project = VsUtils.DTE.Solution.Projects
                  .OfType<Project>()
                  .Select(e => FindProject(e, projFileEx))
                  .FirstOrDefault(e => e != null);
                if (project != null)
                {
                  // The item is matched by file name alone, so it only decides the IsUntracked
                  // check; the path added is always the dragged path.
                  ProjectItem file = FindProjectItem(project.ProjectItems, Path.GetFileName(filepath));
                  if (file != null)
                  {
                    // Items that expose no IsUntracked property are accepted.
                    if (file.Properties.OfType<Property>().Count(e => e.Name == "IsUntracked") > 0)
                    {
                      if (!(bool)file.Properties.OfType<Property>().First(e => e.Name == "IsUntracked").Value)
                      {
                        tempFileList.Add(filepath);
                      }
                    }
                    else
                    {
                      tempFileList.Add(filepath);
                    }
                  }
                }
              }
              catch { }
            }
            // Missing files are dropped here, so the returned list can be empty but not null.
            foreach (string fileName in tempFileList)
            {
              if (File.Exists(fileName))
              {
                fileList.Add(fileName);
              }
            }
            projectStream.Dispose();
          }
        }

        return fileList;
      }

      protected override bool ValidateFileList(StringCollection fileList)
      {
        // The first rejected file aborts validation of the whole list.
        foreach (string fileName in fileList)
        {
          // If file was already opened then do nothing.
          if (this.CompareControl.IsFileAlreadyOpened(fileName))
          {
            ((TextCompareControl)this.CompareControl).GetService<IMessageService>().ShowMessage(Strings.CS_VsDoNotOpenFileWhichIsAlreadyOpened, MessageBoxIcon.Warning);
            return false;
          }

          if (!VsDocumentUtils.CompareSingleFile(fileName))
            return false;
        }

        return base.ValidateFileList(fileList);
      }

      /// <summary>
      /// Depth-first search through nested sub-projects, matching UniqueName by exact,
      /// case-sensitive string equality.
      /// </summary>
      private Project FindProject(Project project, string uniqueName)
      {
        if (project == null)
          return null;
        if (project.UniqueName == uniqueName)
          return project;
        if (project.ProjectItems != null)
        {
          foreach (object obj in project.ProjectItems)
          {
            Project result = FindProject((obj as ProjectItem)?.SubProject, uniqueName);
            if (result != null)
              return result;
          }
        }
        return null;
      }

      private ProjectItem FindProjectItem(ProjectItems projectItems, string itemName)
      {
        foreach (object obj in projectItems)
        {
          ProjectItem item = obj as ProjectItem;
          if (item == null)
            continue;

          // The item itself is checked before its children, and names compare case-insensitively
          // under the current culture, so the first match in depth-first order wins.
          if (string.Equals(item.Name, itemName, StringComparison.CurrentCultureIgnoreCase))
            return item;

          if(item.ProjectItems != null && item.ProjectItems.Count > 0)
          {
            ProjectItem findProjectItem = FindProjectItem(item.ProjectItems, itemName);
            if (findProjectItem != null)
              return findProjectItem;
          }
        }

        return null;
      }
    }
  }
}
