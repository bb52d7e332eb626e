/*
 * Gives the compare control a drop target that also accepts items dragged from the Visual Studio
 * project tree. When the base class yields no file list, GetFileList decodes a project-item
 * clipboard payload into project and file pairs. It resolves each pair through the open solution
 * with FindProject and GetProjectItem, and keeps only files that exist on disk. ValidateFileList
 * then runs per-file checks before the base validation.
 */
using System;
using System.IO;
using EnvDTE;
using EnvDTE80;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Vs
{
	public class VsDragDropService : DragDropService
	{
		protected override IDropTarget CreateDropTarget(FileCompareControl compControl, Shell.ITextEditor editor, bool isDragDenied)
		{
			return new VsDropTarget(compControl, editor, isDragDenied);
		}

		protected class VsDropTarget: DragDropService.DropTarget
		{
			public VsDropTarget(FileCompareControl compControl, Shell.ITextEditor editor, bool isDragDenied) : base(compControl, editor, isDragDenied)
			{
			}

			protected override StringCollection GetFileList(IDataObject data)
			{
				StringCollection fileList = base.GetFileList(data);
				// A non-null base result is returned as is; the project-tree path runs only when
				// the base found nothing and DTE is set.
				if (fileList == null && VsUtils.DTE != null)
				{
					fileList = new StringCollection();
					List<string> filesPath = new List<string>();
					
					MemoryStream stream = null;
					// CF_VSSTGPROJECTITEMS wins when both formats are offered; with neither, an
					// empty list is returned.
					if (Array.Exists(data.GetFormats(), val => val == "CF_VSSTGPROJECTITEMS"))
					{
						stream = (MemoryStream)data.GetData("CF_VSSTGPROJECTITEMS");
					}
					else if (Array.Exists(data.GetFormats(), val => val == "CF_VSREFPROJECTITEMS"))
					{
						stream = (MemoryStream)data.GetData("CF_VSREFPROJECTITEMS");
					}
					
					if (stream != null)
					{
						byte[] data_bytes = new byte[stream.Length];
						stream.Read(data_bytes, 0, (int)stream.Length);

						var str = System.Text.Encoding.Unicode.GetString(data_bytes);
						var array1 = str.Split(new char[] {'|'});
						// Fields are read in pairs after the first: for a split of [h, P1, F1, P2,
						// F2], i=2 gives project P1 and file F1, and i=4 gives P2 and F2; each
						// field is cut at its first NUL character.
						for (var i = 2; i < array1.Length; i = i + 2)
						{
							var projectUniqueName = array1[i - 1].Split(new char[] {(char)0})[0];
							var filePath = array1[i].Split(new char[] {(char)0})[0];
							// A project or item that cannot be resolved skips only that entry;
							// projects inside solution folders are searched as well.
							try
							{
								var dropProj = ((EnvDTE._Solution)((DTE)VsUtils.DTE).Solution).Projects.OfType<Project>()
									.Select(p => FindProject(p, projectUniqueName)).FirstOrDefault(p => p != null);
								if (dropProj != null)
								{
									var projFile = GetProjectItem(dropProj.ProjectItems, Path.GetFileName(filePath));
									if (projFile != null)
									{
										// Dependent items are skipped; items lacking the
										// IsDependentFile property are kept.
										if (projFile.Properties.OfType<Property>().Count(p => p.Name == "IsDependentFile") > 0)
										{
											if (!(bool)projFile.Properties.OfType<Property>().First(p => p.Name == "IsDependentFile").Value)
												filesPath.Add(filePath);
										}
										else
										{
											filesPath.Add(filePath);
										}
									}
								}
							}
							catch (Exception e)
							{
							}
						}

						// Paths resolved in the project but missing on disk are dropped here.
						foreach (var file in filesPath)
						{
							if (File.Exists(file))
								fileList.Add(file);
						}

						stream.Dispose();
					}
				}

				return fileList;
			}

			protected override bool ValidateFileList(StringCollection fileList)
			{
				// Returns false at the first file that is already open (after a warning) or that
				// fails VsDocumentUtils validation.
				foreach (string fileName in fileList)
				{
					if (CompareControl.IsFileAlreadyOpened(fileName))
					{
						CompareControl.GetService<IMessageService>().ShowMessage("You have this file already opened.", MessageBoxIcon.Warning);
						return false;
					}

					if (!VsDocumentUtils.ValidateFilesBeforeCompare(fileName))
						return false;
				}

				return base.ValidateFileList(fileList);
			}

			/// <summary>
			/// Searches depth-first through each item's SubProject, so projects nested under other
			/// items are matched by UniqueName.
			/// </summary>
			private Project FindProject(Project project, string uniqueName)
			{
				if (project == null)
					return null;
				if (project.UniqueName == uniqueName)
					return project;
				if (project.ProjectItems != null)
				{
					foreach (var item in project.ProjectItems)
					{
						var result = FindProject((item as ProjectItem)?.SubProject, uniqueName);
						if (result != null)
							return result;
					}
				}
				return null;
			}

			/// <summary>
			/// Matches by file name only, case-insensitively and depth-first, so the first
			/// same-named item in any folder is returned.
			/// </summary>
			private ProjectItem GetProjectItem(ProjectItems items, string itemName)
			{
				foreach (var item in items)
				{
					if (item is ProjectItem)
					{
						var prjItem = item as ProjectItem;
						if (String.Equals(prjItem.Name, itemName, StringComparison.CurrentCultureIgnoreCase))
							return prjItem;

						if (prjItem.ProjectItems != null && prjItem.ProjectItems.Count > 0)
						{
							var result = GetProjectItem(prjItem.ProjectItems, itemName);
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
