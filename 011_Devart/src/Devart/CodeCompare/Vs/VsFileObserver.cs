using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.FileCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Subscribes on document renaming in the running document table.
  /// </summary>
  public class VsFileObserver : IFileObserver, IVsRunningDocTableEvents, IVsRunningDocTableEvents2, IDisposable
  {
#region Fields (3) 

    /// <summary>
    /// Maps each subscribed unit to the item id of its document in the running document table.
    /// Renames are matched against these ids.
    /// </summary>
    private IVsRunningDocumentTable _documentTable;
    private uint _runningDocumentTableCookie;
    private Dictionary<FileCompareUnit, uint> _subscribedDocuments;
    private Dictionary<FileCompareUnit, IVsHierarchy> _subscribedHierarchies;

#endregion Fields 

#region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the VsFileObserver class.
    /// </summary>
    /// <param name="serviceProvider">Service provider.</param>
    public VsFileObserver(IServiceProvider serviceProvider)
    {
      try
      {
        _subscribedDocuments = new Dictionary<FileCompareUnit, uint>();
        _subscribedHierarchies = new Dictionary<FileCompareUnit, IVsHierarchy>();

        _documentTable = serviceProvider.GetService(typeof (SVsRunningDocumentTable)) as IVsRunningDocumentTable;
        // The cookie is kept so Dispose can unadvise. If the service is missing, the cast yields
        // null and the call throws. Every failure here is traced and rethrown.
        ErrorHandler.ThrowOnFailure(_documentTable.AdviseRunningDocTableEvents(this, out _runningDocumentTableCookie));
      }
      catch (Exception exception)
      {
        Tracer.WriteError(exception);

// ReSharper disable RedundantThrowInCatchBlock
        throw;
// ReSharper restore RedundantThrowInCatchBlock
      }
    }

#endregion Constructors 

#region Methods 
#region [Utils]
 
    /// <summary>
    /// Looks the document up by path with flag 0, so no lock is taken. The item id starts at 0, and
    /// whatever the call leaves in it is returned.
    /// </summary>
    private uint GetFileCompareUnitItemId(FileCompareUnit unit)
    {
      IntPtr docData = IntPtr.Zero;
      uint itemId = 0U;
      uint docCookie = 0U;
      IVsHierarchy hier = null;
      try
      {
        _documentTable.FindAndLockDocument(0U, unit.ComparedFile.File, out hier, out itemId, out docData, out docCookie);
      }
      finally
      {
        // The table hands back a COM reference to the document data. It is released even if the
        // lookup throws.
        if (docData != IntPtr.Zero) Marshal.Release(docData);
      }

      _subscribedHierarchies[unit] = hier;
      return itemId;
    }

#endregion
#region [IFileObserver implementation]

    /// <summary>
    /// Subscribe on <paramref name="unit"/> settings updates.
    /// </summary>
    /// <param name="unit">Instance of FileCompareUnit that attempts to subscribe.</param>
    public void Subscribe(FileCompareUnit unit)
    {
      // A repeated Subscribe is ignored. The item id is captured only once, when the unit is first
      // added.
      if (!_subscribedDocuments.ContainsKey(unit))
      {
        _subscribedDocuments.Add(unit, GetFileCompareUnitItemId(unit));
      }
    }

    /// <summary>
    /// Unsubscribe from <paramref name="unit"/> settings updates.
    /// </summary>
    /// <param name="unit">Instance of FileCompareUnit that attempts to unsubscribe.</param>
    public void Unsubscribe(FileCompareUnit unit)
    {
      // Unsubscribing a unit that was never subscribed does nothing.
      if (_subscribedDocuments.ContainsKey(unit))
      {
        _subscribedDocuments.Remove(unit);
      }
      _subscribedHierarchies.Remove(unit);
    }

    /// <summary>
    /// Notifies a document's window-frame attributes have been changed.
    /// </summary>
    /// <param name="docCookie">[in] Value identifying this instance of the document in the RDT.</param>
    /// <param name="grfAttribs">[in] Attribute flag indicating whether the document is read-only or can be edited.</param>
    public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Notifies that document's window-frame attributes have been changed, including both simple and IDE-level information.
    /// </summary>
    /// <param name="docCookie">[in] Value identifying this instance of the document in the RDT.</param>
    /// <param name="grfAttribs">[in] Attribute flag indicating whether the document is read-only or can be edited.</param>
    /// <param name="pHierOld">[in] Pointer to the IVsHierarchy interface of the old document.</param>
    /// <param name="itemidOld">[in] ID of the old document item. If the document is specified by Moniker this
    ///                             value would be 0xFFFFFFFF, if hierarchy based would be a simple VSITEMID.</param>
    /// <param name="pszMkDocumentOld">[in] A string containing the path for the old document.</param>
    /// <param name="pHierNew">[in] Pointer to the IVsHierarchy interface to the new document.</param>
    /// <param name="itemidNew">[in] New document item ID.</param>
    /// <param name="pszMkDocumentNew">A string containing the path for the new document.</param>
    public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld,
                                        string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew,
                                        string pszMkDocumentNew)
    {
      // Only a change of document path is handled. Other attribute changes leave every unit
      // untouched.
      if (pszMkDocumentOld != pszMkDocumentNew)
      {
        // Matching units are collected first because the loop below changes the dictionary.
        // Changing it while enumerating would throw InvalidOperationException.
        List<FileCompareUnit> units = new List<FileCompareUnit>();
        // Item ids are unique only within a hierarchy, so the old hierarchy must match as well.
        IVsHierarchy hierarchy;
        foreach (KeyValuePair<FileCompareUnit, uint> pair in _subscribedDocuments)
          if (pair.Value == itemidOld && _subscribedHierarchies.TryGetValue(pair.Key, out hierarchy) && hierarchy == pHierOld)
            units.Add(pair.Key);

        // The new item id is stored only if it names a real item. The NIL, ROOT and SELECTION
        // pseudo ids keep the previous mapping.
        bool updateItemId = !itemidNew.Equals(VSConstants.VSITEMID_NIL) &&
                            !itemidNew.Equals(VSConstants.VSITEMID_ROOT) &&
                            !itemidNew.Equals(VSConstants.VSITEMID_SELECTION);

        foreach (FileCompareUnit unit in units)
        {
          if (unit != null)
            ((IFileObservationClient)unit).NameChanged(pszMkDocumentOld, pszMkDocumentNew);

          if (updateItemId)
          {
            // Remove followed by Add replaces the stored id for the unit.
            _subscribedDocuments.Remove(unit);
            _subscribedDocuments.Add(unit, itemidNew);
            if (pHierNew != null)
              _subscribedHierarchies[unit] = pHierNew;
          }
        }
      }

      return VSConstants.S_OK;
    }
    /// <summary>
    /// Notifies when a document window is hidden.
    /// </summary>
    /// <param name="docCookie">[in] The cookie identifying the document window to the environment.</param>
    /// <param name="pFrame">[in] The IVsWindowFrame of the document window.</param>
    public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Notifies when the first read or edit lock has been acquired.
    /// </summary>
    /// <param name="docCookie">[in] The cookie identifying the document window to the environment.</param>
    /// <param name="dwRDTLockType">[in] A _VSRDTFLAGS value specifying whether the lock is being applied to the document holder.</param>
    /// <param name="dwReadLocksRemaining">[in] The number of read locks remaining.</param>
    /// <param name="dwEditLocksRemaining">[in] The number of edit locks remaining.</param>
    public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining,
                                        uint dwEditLocksRemaining)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Notifies when a document is saved.
    /// </summary>
    /// <param name="docCookie">The cookie identifying the document.</param>
    public int OnAfterSave(uint docCookie)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Notifies when the document window is shown.
    /// </summary>
    /// <param name="docCookie">[in] The cookie identifying the document window to the environment.</param>
    /// <param name="fFirstShow">[in] True if this is the first time this window has been shown.</param>
    /// <param name="pFrame">[in] The IVsWindowFrame of the document window.</param>
    public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Notifies when a document is about to have its last lock removed.
    /// </summary>
    /// <param name="docCookie">[in] The cookie identifying the document window to the environment.</param>
    /// <param name="dwRDTLockType">[in] A _VSRDTFLAGS value specifying whether the lock being removed is from the document holder.</param>
    /// <param name="dwReadLocksRemaining">[in] The number of read locks remaining.</param>
    /// <param name="dwEditLocksRemaining">[in] The number of edit locks remaining.</param>
    public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining,
                                          uint dwEditLocksRemaining)
    {
      return VSConstants.S_OK;
    }

#endregion
#region [IDisposable implementation]

    /// <summary>
    /// Frees the resources this instance holds.
    /// </summary>
    public void Dispose()
    {
      try
      {
        // Subscriptions are cleared first, then events are unadvised only if a cookie was
        // obtained. Failures are traced and rethrown.
        _subscribedDocuments.Clear();
        _subscribedHierarchies.Clear();

        if (_runningDocumentTableCookie != 0)
        {
          ErrorHandler.ThrowOnFailure(_documentTable.UnadviseRunningDocTableEvents(_runningDocumentTableCookie));
        }
      }
      catch (Exception exception)
      {
        Tracer.WriteError(exception);
// ReSharper disable RedundantThrowInCatchBlock
        throw;
// ReSharper restore RedundantThrowInCatchBlock
      }
    }

#endregion
#endregion Methods 
  }
}
