/*
 * COM-visible service that opens folder comparisons in Visual Studio. If a folder compare pane for
 * the same two paths is already open, it is shown. Otherwise VsCreateFolderCompareAction runs with
 * both folders and their titles. It can also open the folder comparison options page.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell;

namespace Devart.CodeCompare.Vs
{
  [ComVisible(true)]
  [Guid(GuidString)]
  public class VsFolderCompareService : IFolderCompareService
  {
    #region [Private fields]

    private readonly IocServiceProvider _serviceProvider;

    #endregion

    #region [Public constants]

    /// <summary>
    /// <code>CFC519F7-265A-47d0-815C-ACFD9155E4F5</code>
    /// </summary>
    public const string GuidString = "CFC519F7-265A-47d0-815C-ACFD9155E4F5";

    #endregion

    #region [Constructors]

    public VsFolderCompareService(IocServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
    }

    #endregion

    #region [ICompareService implementation]

    public bool Compare(CodeCompareCloseHandler closeHandler, string folderPath1, string folderPath2, string title1, string title2)
    {
      try
      {
        CodeCompareUtils.ShowStudio();

        IActionService actionService = _serviceProvider.Resolve<IActionService>();

        // Only the two paths identify an open pane, so when one is reused the given titles and
        // close handler are not applied to it.
        VsFolderCompareWindowPane folderComparePane = VsDocumentUtils.FindFolderComparePane(folderPath1, folderPath2);
        if (folderComparePane != null)
        {
          folderComparePane.Show();
        }
        else
        {
          actionService.GetAction<VsCreateFolderCompareAction>().Execute(
            new ComparedArgs(closeHandler, new ComparedFolder(folderPath1, title1), new ComparedFolder(folderPath2, title2)));
        }

        return true;
      }
      catch (Exception exception)
      {
        // Exceptions are reported here and turned into a false result instead of reaching the
        // caller.
        VsOperationFailedProvider.HandleException(exception);
      }
      return false;
    }

    public void ShowOptionDialog(string navigateTo)
    {
      Package package = _serviceProvider.TryResolve<Package>();
      // When no Package resolves from the provider, nothing is shown and no error is raised.
      if (package != null)
      {
        package.ShowOptionPage(typeof(OptionsPageFolderComparison));
      }
    }

    #endregion
  }
}
