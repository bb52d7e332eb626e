/*
 * COM-visible service that opens file comparisons inside Visual Studio. It brings up an already
 * open compare pane for the same files, or else runs VsCreateFileCompareAction to create one. It
 * also keeps the DiffTagManager colour equal to the ModifiedColor compare option, refreshing it at
 * construction and whenever the ColorProvider or the compare options raise a change event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using EnvDTE80;
using CompareOptions = Devart.Shell.Compare.CompareOptions;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
  [ComVisible(true)]
  [Guid(GuidString)]
  public class VsFileCompareService : IFileCompareService
  {
    #region [Private fields]

    private readonly IocServiceProvider _serviceProvider;

    #endregion

    #region [Public constants]

    /// <summary>
    /// <code>5BF640E5-5242-4467-A078-68DFFE63F4A7</code>
    /// </summary>
    public const string GuidString = "5BF640E5-5242-4467-A078-68DFFE63F4A7";

    #endregion

    #region [Constructors]

    public VsFileCompareService(IocServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
      serviceProvider.Resolve<ColorProvider>().Changed += OnDiffTagColorChanged;
      GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged += CompareOptionChanged;
      // The colour is applied once here because the subscribed events fire only on later changes.
      UpdateDiffTagColor();
    }

    #endregion

    #region [Private methods]

    private void CompareOptionChanged(object sender, CompareOptionsChangeEventArgs e)
    {
      UpdateDiffTagColor();
    }

    private void OnDiffTagColorChanged(object sender, EventArgs e)
    {
      UpdateDiffTagColor();
    }

    private void UpdateDiffTagColor()
    {
      // Both handlers end here, and the colour is always read from the options, not from the event
      // arguments.
      DiffTagManager.UpdateColor(GlobalServices.OptionsStorage.GetOptions<CompareOptions>().ModifiedColor);
    }

    #endregion

    #region [ICompareService implementation]

    public bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, bool noActivate, params ComparedItemInfo[] items)
    {
      try
      {
        CodeCompareUtils.ShowStudio();

        IActionService actionService = _serviceProvider.Resolve<IActionService>();

        List<string> files = new List<string>();

        // Items of Unknown type are skipped both here and when the compared files are built below,
        // so the pane lookup and a new pane use the same file set.
        for (int i = 0; i < items.Length; i++)
          if (items[i].Type != ComparedItemType.Unknown)
            files.Add(items[i].FileName);

        ComparePane fileComparePane = VsDocumentUtils.FindCompareWindowPane(files.ToArray());
        if (fileComparePane != null)
        {
          // With noActivate an existing pane is only shown; otherwise ActivateCompare brings its
          // comparison forward.
          if (noActivate)
            fileComparePane.Show();
          else
            fileComparePane.ActivateCompare();
        }
        else
        {
          List<ComparedFile> comparedFiles = new List<ComparedFile>();

          for (int i = 0; i < items.Length; i++)
            if (items[i].Type != ComparedItemType.Unknown)
              comparedFiles.Add(items[i].ConvertToComparedFile());

          actionService.GetAction<VsCreateFileCompareAction>().Execute(
            new ComparedArgs(closeHandler, sourceControl, comparisonLayout, noActivate, comparedFiles.ToArray()));
        }

        return true;
      }
      catch (Exception exception)
      {
        // Any failure, including in ShowStudio or action resolution, is reported through
        // VsOperationFailedProvider and ends in a false result.
        VsOperationFailedProvider.HandleException(exception);
      }
      return false;
    }
    #endregion
  }
}
