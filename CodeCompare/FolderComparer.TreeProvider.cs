/*
 * Builds a tree of CompareNode objects that mirrors one folder on disk, using the options passed
 * to PrepareTree. PrepareTree stores the options in a field that every filter helper reads.
 * PrepareNodeInternal then recurses depth first, listing the subfolders and then the files of each
 * folder. Names are matched by semicolon-separated wildcard patterns, and an entry is dropped when
 * an exclude pattern also lists it. Hidden, system and oversized entries are removed as the
 * options require, and reparse points are neither listed nor followed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common;
using Devart.FolderCompare;

  sealed class FolderTreeProvider : ITreeProvider
  {
    private readonly string _basePath;
    private readonly INodeInfoProvider _infoProvider;
    /// <summary>
    /// PrepareTree sets this on each call, and the private helpers read it, so they depend on
    /// PrepareTree having run first.
    /// </summary>
    private FolderCompareOptions _options;

    public FolderTreeProvider(string path, INodeInfoProvider infoProvider)
    {
        // Only infoProvider is checked; path is stored as given.
        if (infoProvider == null)
            throw new ArgumentNullException("Argument \"infoProvider\" cannot be null.");
      _basePath = path;
      _infoProvider = infoProvider;
    }

    public CompareNode PrepareTree(FolderCompareOptions options)
    {
      _options = options;
      return PrepareNodeInternal(GetNodeName(_basePath), _basePath, null);
    }

    private CompareNode PrepareNodeInternal(string nodeName, string path, CompareNode parentNode)
    {
      // Subfolders are created before files, so within each node the folder children come first.
      // Each child gets compareNode as its parent, and the recursion's return values are not kept.
      CompareNode compareNode = CompareNode.Create(true, nodeName, parentNode, _infoProvider);

      //descend into sub tree
      //process dirs
      List<string> dirs = GetSubdirs(path);
      foreach (string dir in dirs)
      {
        // GetSubdirs returns bare names, so the full path for the recursion is rebuilt from the
        // parent path.
        PrepareNodeInternal(dir, Path.Combine(path, dir), compareNode);
      }

      //process files
      List<string> files = GetFiles(path);
      foreach (string file in files)
      {
          CompareNode.Create(false, file, compareNode, _infoProvider);
      }
      return compareNode;
    }

    private string GetNodeName(string path)
    {
      string name = string.Empty;
      if (!string.IsNullOrEmpty(path))
      {
        // A root such as C:\ keeps its whole path as the name, because it has no file-name part of
        // its own.
        if (Path.GetPathRoot(path) == path) //the node is the root node
        {
          name = path;
        }
        else
        {
          // Trailing backslashes are stripped first, so C:\src\ yields src rather than an empty
          // name.
          name = Path.GetFileName(path.TrimEnd('\\'));
        }
      }

      return name;
    }

    private List<string> GetFiles(string path)
    {
        List<string> subNodes = new List<string>();

        if (PathHelper.DirectoryExists(path))
        {
            // With no include filter every file matches *. With no exclude filter, the empty
            // pattern string splits into no patterns, so nothing is excluded.
            List<string> includeFileMasks = GetDirectoryFiles(path, _options.UseIncludeFileFilter ? _options.IncludeFileFilter : "*");
            List<string> excludeFileMasks = GetDirectoryFiles(path, _options.UseExcludeFileFilter ? _options.ExcludeFileFilter : string.Empty);

            foreach (string includeFile in includeFileMasks)
            {
                if (!excludeFileMasks.Contains(includeFile) && FilterFileForOptions(includeFile))
                    subNodes.Add(GetNodeName(includeFile));
            }
        }

        return subNodes;
    }

    private List<string> GetSubdirs(string path)
    {
        List<string> subNodes = new List<string>();

      if (PathHelper.DirectoryExists(path))
      {
          // Folders have only an exclude filter; every subfolder is listed first.
          List<string> includeDirMasks = GetAllSubdirs(path, "*");
          List<string> excludeDirMasks = GetAllSubdirs(path, _options.UseExcludeFolderFilter ? _options.ExcludeFolderFilter : string.Empty);

          foreach (string includeDir in includeDirMasks)
          {
              if (!excludeDirMasks.Contains(includeDir) && FilterDirectoryForOptions(includeDir))
                  subNodes.Add(GetNodeName(includeDir));
          }
      }

      return subNodes;
    }
    
    private List<string> GetDirectoryFiles(string path, string wildcardPatterns)
    {
        // Empty pieces are removed, so "*.cs;;*.txt" gives two lookups and an empty string gives
        // none.
        string[] goodPatterns = wildcardPatterns.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> files = new List<string>();

        FileInfo[] fileInfos;
        DirectoryInfo subDirInfo = new DirectoryInfo(path);
        foreach (string pattern in goodPatterns)
        {
            try
            {
                fileInfos = null;
                try
                {
                    fileInfos = subDirInfo.GetFiles(pattern, SearchOption.TopDirectoryOnly);
                }
                catch (ArgumentException)
                { 
                    // A pattern rejected by GetFiles is skipped, and the remaining patterns are
                    // still tried.
                    continue; 
                }
                
                foreach (FileInfo subFileInfo in fileInfos)
                {
                    // Reparse-point files are left out; access-denied and path-too-long errors
                    // quietly end the current pattern and move on to the next.
                    if ((subFileInfo.Attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
                        files.Add(subFileInfo.FullName);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (PathTooLongException)
            {
            }
        }
        
        return files;
    }

    private List<string> GetAllSubdirs(string path, string wildcardPatterns)
    {
        string[] goodPatterns = wildcardPatterns.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> subDirs = new List<string>();

        DirectoryInfo[] dirInfos;
        DirectoryInfo curDirInfo = new DirectoryInfo(path);
        foreach (string pattern in goodPatterns)
        {
            try
            {
                dirInfos = null;
                try
                {
                    dirInfos = curDirInfo.GetDirectories(pattern, SearchOption.TopDirectoryOnly);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                foreach (DirectoryInfo subDirInfo in dirInfos)
                {
                    if (subDirInfo.FullName == path)
                        continue;

                    //check for reparse point
                    if ((subDirInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        continue;

                    //skip directories ending with a non-breaking space
                    if (string.IsNullOrEmpty(subDirInfo.FullName) ||
                        subDirInfo.FullName[subDirInfo.FullName.Length - 1] == 0xa0)
                        continue;
                        
                    subDirs.Add(subDirInfo.FullName);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (PathTooLongException)
            {
            }
        }

        return subDirs;
    }

    private bool FilterFileForOptions(string fullFilePath)
    {
        //check if need hidden or system
        if (!_options.CompareHiddenFiles || !_options.CompareSystemFiles)
        {
            try
            {
                // An access-denied error keeps the file, while any other failure to read its
                // attributes drops it.
                FileAttributes fileAttrs = File.GetAttributes(fullFilePath);
                if (!_options.CompareHiddenFiles && (fileAttrs & FileAttributes.Hidden) == FileAttributes.Hidden)
                    return false;
                if (!_options.CompareSystemFiles && (fileAttrs & FileAttributes.System) == FileAttributes.System)
                    return false;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch
            {
                return false;
            }
        }

        if (_options.IsSkipFilesMoreThenBytes)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(fullFilePath);
                // Only files strictly larger than the limit are skipped; a file exactly at the
                // limit is kept.
                if (fileInfo.Length > _options.SkippingFilesMoreThenBytes)
                    return false;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    private bool FilterDirectoryForOptions(string fullDirectoryPath)
    {
        //check if need hidden or system
        if (!_options.CompareHiddenFiles || !_options.CompareSystemFiles)
        {
            try
            {
                // Same rule as for files: access denied keeps the folder, and any other error
                // drops it. Folders have no size filter.
                FileAttributes dirAttrs = new DirectoryInfo(fullDirectoryPath).Attributes;
                if (!_options.CompareHiddenFiles && (dirAttrs & FileAttributes.Hidden) == FileAttributes.Hidden)
                    return false;
                if (!_options.CompareSystemFiles && (dirAttrs & FileAttributes.System) == FileAttributes.System)
                    return false;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch
            {
                return false;
            }
        }

        return true;
    }
  }
