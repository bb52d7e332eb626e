/*
 * Turns Visual Studio command UI contexts on and off to follow the active compare pane: one
 * context tracks whether a pane exists at all, the other whether that pane has merge commands.
 * UpdateMergeContext and ValidateMergeContext both work out the wanted state from a ComparePane
 * and pass it to SetCommandActiveByUIContext. That method asks the shell's selection monitor for a
 * cookie for each context GUID, caches the cookie, and then sets the context flag. The single
 * shared Instance owns the cookie cache, so after a successful lookup the cookie for a GUID is
 * reused.
 */
using System;
using System.Collections.Generic;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Common.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

internal sealed class CodeCompareUIContextTracker : IUIContextTracker
{
  /// <summary>
  /// Cookies keyed by context GUID; a lookup that fails is not stored, so it is tried again on the
  /// next call.
  /// </summary>
  private readonly Dictionary<Guid, uint> cookies;

  private CodeCompareUIContextTracker()
  {
    cookies = new Dictionary<Guid, uint>();
  }

  public static readonly CodeCompareUIContextTracker Instance = new CodeCompareUIContextTracker();

  public void UpdateMergeContext(ComparePane control)
  {
    // A null pane means no compare view is active, so both the editor-frame context and the merge
    // context are cleared.
    if (control == null)
    {
      SetCmdUIContext(false);
      SetCmdUIMergeContext(false);
      return;
    }

    SetCmdUIContext(true);

    SetCmdUIMergeContext(control.HasMergeCommands());
  }

  public void ValidateMergeContext()
  {
    ComparePane ctrl = null;
    IVsWindowFrame activeFrame = VsDocumentUtils.GetActiveWindowFrame();
    if (activeFrame != null)
    {
      // When the active frame holds a nested compare frame, the pane is read from its parent
      // frame.
      if (VsDocumentUtils.HasNestedCompareFrame(activeFrame))
      {
        activeFrame = VsDocumentUtils.GetParentFrame(activeFrame);
      }
      ctrl = VsDocumentUtils.GetDocView<ComparePane>(activeFrame);
    }
    // If no pane is found, the merge context keeps its current value rather than being cleared.
    if (ctrl != null)
    {
      SetCmdUIMergeContext(ctrl.HasMergeCommands());
    }
  }

  private void SetCmdUIMergeContext(bool value)
  {
    SetCommandActiveByUIContext(CommandGuids.ViewCommandSetGuid, value);
  }

  private void SetCmdUIContext(bool value)
  {
    SetCommandActiveByUIContext(CommandGuids.EditorFrameGuid, value);
  }

  private void SetCommandActiveByUIContext(Guid command, bool value)
  {
    var provider = ((IocContainer)GlobalServices.ServiceProvider).Resolve<ActiveFrameProvider>();

    // Without a selection monitor the contexts cannot be changed, so the call does nothing.
    if (provider.GetMonitorSelection() == null)
      return;

    uint cookie = 0;

    try
    {
      if (!cookies.TryGetValue(command, out cookie))
      {
        ErrorHandler.ThrowOnFailure(provider.GetMonitorSelection().GetCmdUIContextCookie(ref command, out cookie));
        cookies.Add(command, cookie);
      }
    }
    catch (Exception ex)
    {
      // Zero marks the cookie as unusable, which skips the SetCmdUIContext step below.
      cookie = 0;
      VsOperationFailedProvider.HandleException("Command activation", ex);
    }

    if (cookie != 0)
    {
      try
      {
        // The shell takes 1 to activate the context and 0 to deactivate it.
        provider.GetMonitorSelection().SetCmdUIContext(cookie, value ? 1 : 0);
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException("Command activation", ex);
      }
    }
  }
}
