using System;
using System.Data.SqlTypes;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using Microsoft.Win32;

namespace Devart.CodeCompare
{
  public static class CodeCompareUtils
  {
    private const int SW_SHOWMINIMIZED = 2;

    public static void ShowStudio()
    {
      ShowStudio(false);
    }

    public static void ShowStudio(bool forceActivation)
    {
      CodeCompareOptions options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
      if (forceActivation || options.ActivateAppFromCmdLine)
      {
        // Bringing the window forward is best effort; any failure is ignored.
        try
        {
          NativeMethods.WINDOWINFO info = new NativeMethods.WINDOWINFO();
          IntPtr hMainWindow = AppCloseListener.Instance.MainWindowHandle;
          if (hMainWindow != IntPtr.Zero)
          {
            UnsafeNativeMethods.GetWindowInfo(hMainWindow, ref info);

            // A minimised window needs SW_RESTORE; SW_SHOW would leave it minimised.
            if ((info.dwStyle & NativeMethods.STYLE_WS_MINIMIZE) != 0)
              UnsafeNativeMethods.ShowWindow(hMainWindow, NativeMethods.SW_RESTORE);
            else
              UnsafeNativeMethods.ShowWindow(hMainWindow, NativeMethods.SW_SHOW);

            UnsafeNativeMethods.SetForegroundWindow(hMainWindow);
          }   
        }
        catch (Exception)
        {
        }      
      }
    }

    /// <summary>
    /// Use this delegate when CloseAllComparisons
    /// is called from plugin for
    /// Visual Studio 2008-2010.
    /// </summary>
    /// <returns>bool:Indicates whether added documents
    /// are closed or hidden.</returns>
    public delegate bool CloseInvoker();

    /// <summary>
    /// CloseAllComparisons makes all compares docking windows documents
    /// get closed or hidden before Code Compare Studio or Plugin is closed.
    /// Used with the delegate in CloseDocumentsInvoker in Visual Studio
    /// plugin, should be defined in VSPackage that closes comparison
    /// documents(2008-2010 VS Plugin).
    /// </summary>
    /// <returns>false, if closing of CodeCompareStudio must be canceled.
    /// true, if closing of CodeCompareStudio must be passed.</returns>
    [SuppressMessage(DevartDocAnalysisRules.ContractRules,DevartDocAnalysisRules.RequiredOnSummary)]
    [SuppressMessage(DevartDocAnalysisRules.ContractRules,DevartDocAnalysisRules.RequiredOnValue)]
    [SuppressMessage(DevartDocAnalysisRules.ContractRules,DevartDocAnalysisRules.AreParametersListed)]
    public static bool CloseComparisons(IocServiceProvider ServiceProvider, string message, bool isVS,
      CloseInvoker closeDocumentsInvoker)
    {
      bool cancel = false;
      CodeCompareOptions options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
      options.BeginUpdate();
      try
      {
        ClosingBehavior closingBehavior = options.GetClosingBehavior(isVS);
        // Holding Ctrl while closing skips the prompt and the hide path, so the application closes
        // outright.
        bool saveModifiedFiles = closingBehavior != ClosingBehavior.Close &&
        (Control.ModifierKeys != Keys.Control);
        if (saveModifiedFiles)
        {
          bool fClose = true;
          bool fLeaveFilesAsTheyAre = true;
          // CodeCompareStudio is now oppened as a background
          // process, not as the documents in VisioStudio.
          if (closingBehavior == ClosingBehavior.Hide)
            fLeaveFilesAsTheyAre = closeDocumentsInvoker(); //no matter what result is
          else
          {
            // The box starts ticked only under PromptAndRemember; the dialog may change it through
            // the ref argument.
            bool doNotDisplay = closingBehavior == ClosingBehavior.PromptAndRemember;

            string preferencesText = isVS ?
              Strings.ModifiedDocumentsSaveVS : Strings.ModifiedDocumentsSaveCCS;

            DialogResult dlgRes =
              CustomMessageBox.Show(
              message, Strings.ModifiedDocumentsSaveTitle,
              CustomMessageBoxButtons.OKCancel, MessageBoxIcon.Question,
              null, // default button
              OnlineDocumentationHelper.PreventAppClosingDialogHelpUrl,
              preferencesText,
              Strings.OpenApplLabel,
              null,
              CustomMessageBoxButtons.OK, ref doNotDisplay);

            if (dlgRes == DialogResult.Cancel)
            {
              fClose = false;
              cancel = true;
            }
            else
            {
              if (dlgRes == DialogResult.OK)
              {
                fLeaveFilesAsTheyAre = closeDocumentsInvoker();
                fClose = true;
                // VS plugin case
                if (doNotDisplay)
                {
                  options.SetClosingBehavior(isVS, ClosingBehavior.Hide);
                }
              }
              else
              {
                if (doNotDisplay)
                {
                  options.SetClosingBehavior(isVS, ClosingBehavior.Close);
                }
                // Leaving fClose false lets the close go ahead.
                fClose = false;
              }

              // An unticked box stores PromptAndDontRemember, replacing any earlier remembered
              // choice.
              if (!doNotDisplay)
              {
                options.SetClosingBehavior(isVS, ClosingBehavior.PromptAndDontRemember);
              }
            }
          }
          if (fClose)
          {
            cancel = true;
            // The window is minimised only when the invoker reports the documents were closed or
            // hidden.
            if (fLeaveFilesAsTheyAre)
              UnsafeNativeMethods.ShowWindow(AppCloseListener.Instance.MainWindowHandle, SW_SHOWMINIMIZED);
          }
        }
      }
      finally
      {
        // Runs even if the dialog or the invoker throws, so the update started above is always
        // ended.
        options.EndUpdate();
      }
      
      // Returns false whenever closing must stop: after Cancel, and also after comparisons were
      // kept (fClose sets cancel), since the window is minimised instead of closed. True only for
      // Close behaviour, a held Ctrl key, or a No answer.
      return !cancel;
    }

    /// <summary>
    /// Used for VS plugin only.
    /// </summary>
    /// <returns></returns>
    public static IProductInfo CreateProductInfo()
    {
      return new CodeCompareProductInfo();
    }

    public static Type GetProductInfoType()
    {
      return typeof (CodeCompareProductInfo);
    }

    public static Type GetTrialCheckerType()
    {
      return typeof (LicenseChecker);
    }

    public static string GetFullVersionStr(IProductInfo productInfo)
    {
      CodeCompareProductInfo ccProductInfo = productInfo as CodeCompareProductInfo;
      // Null or any other IProductInfo type gives an empty string.
      return ccProductInfo == null ? string.Empty : ccProductInfo.FullVersionStr;
    }
  }

}
