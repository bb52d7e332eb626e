/*
 * Watches the Visual Studio running document table so compare units learn when their file is
 * renamed. Subscribe records, for each unit, the item id and hierarchy that FindAndLockDocument
 * reports for its file. OnAfterAttributeChangeEx finds units by that old pair, calls NameChanged
 * on them and moves them to the new pair. The event sink is registered in the constructor and
 * removed in Dispose, and the other table events just return S_OK.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.FileCompare;
using IServiceProvider = System.IServiceProvider;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using IVsHierarchy = Microsoft.VisualStudio.Shell.Interop.IVsHierarchy;

namespace Devart.CodeCompare.Vs
{
	public class VsFileObserver : IFileObserver, IVsRunningDocTableEvents2, IDisposable
	{
		private IVsRunningDocumentTable pRDT;
		/// <summary>
		/// Cookie from AdviseRunningDocTableEvents; zero means no registration, so Dispose skips
		/// the unadvise.
		/// </summary>
		private uint observerCookie;
		private Dictionary<FileCompareUnit, uint> observedUnitToDocId;
		private Dictionary<FileCompareUnit, IVsHierarchy> observedUnitToHierarchy;
		
		public VsFileObserver(IServiceProvider serviceProvider)
		{
			try
			{
				observedUnitToDocId = new Dictionary<FileCompareUnit, uint>();
				observedUnitToHierarchy = new Dictionary<FileCompareUnit, IVsHierarchy>();
				
				// If the service is missing, pRDT is null and the advise call throws; the error is
				// logged and rethrown, so construction fails.
				pRDT = serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
				
				ErrorHandler.ThrowOnFailure(pRDT.AdviseRunningDocTableEvents(this, out observerCookie));
			}
			catch (Exception e)
			{
				Tracer.WriteError(e);
				throw;
			}
		}

		private uint GetDocumentId(FileCompareUnit unit)
		{
			IntPtr docData = IntPtr.Zero;
			uint docId = 0, cookie = 0;
			IVsHierarchy hierarchy = null;
			try
			{
				// RDT_NoLock looks the document up without locking it, and the returned docData
				// pointer is released in finally so no COM reference is kept.
				pRDT.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, unit.ComparedFile.File, out hierarchy, out docId, out docData, out cookie);
			}
			finally
			{
				if (docData != IntPtr.Zero)
				{
					Marshal.Release(docData);
				}
			}
			observedUnitToHierarchy[unit] = hierarchy;
			return docId;
		}

		#region IFileObserver Members
		public void Subscribe(FileCompareUnit unit)
		{
			// A second Subscribe for the same unit keeps the first id and hierarchy.
			if (!this.observedUnitToDocId.ContainsKey(unit))
				this.observedUnitToDocId.Add(unit, GetDocumentId(unit));
		}

		public void Unsubscribe(FileCompareUnit unit)
		{
			if (this.observedUnitToDocId.ContainsKey(unit))
				this.observedUnitToDocId.Remove(unit);
			this.observedUnitToHierarchy.Remove(unit);
		}
		#endregion

		#region IVsRunningDocTableEvents2 Members
		public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Only a changed moniker is handled; units are matched by the old hierarchy and item id.
		/// </summary>
		public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			if (pszMkDocumentOld != pszMkDocumentNew)
			{
				// Matches are collected first because the loop below changes observedUnitToDocId,
				// which cannot be modified while it is enumerated.
				List<FileCompareUnit> units = new List<FileCompareUnit>();
				foreach (KeyValuePair<FileCompareUnit, uint> pair in observedUnitToDocId)
				{
					IVsHierarchy hierarchy;
					observedUnitToHierarchy.TryGetValue(pair.Key, out hierarchy);
					if (pair.Value == itemidOld && hierarchy == pHierOld)
						units.Add(pair.Key);
				}
				// needUpdate is false when the new item id is (uint)-1, -2 or -3; those units are
				// still told of the rename but keep their old id and hierarchy.
				bool needUpdate = (itemidNew != unchecked ((uint)-1)) && (itemidNew != unchecked ((uint)-2)) && (itemidNew != unchecked ((uint)-3));
				foreach (FileCompareUnit unit in units)
				{
					if (unit != null)
						((IFileObservationClient)unit).NameChanged(pszMkDocumentOld, pszMkDocumentNew);
					if (needUpdate)
					{
						this.observedUnitToDocId.Remove(unit);
						// Remove then Add replaces the id; a null new hierarchy leaves the old one
						// stored.
						this.observedUnitToDocId.Add(unit, itemidNew);
						if (pHierNew != null)
							this.observedUnitToHierarchy[unit] = pHierNew;
					}
				}
			}
			return VSConstants.S_OK;
		}

		public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
		{
			return VSConstants.S_OK;
		}

		public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			return VSConstants.S_OK;
		}

		public int OnAfterSave(uint docCookie)
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			return VSConstants.S_OK;
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			try
			{
				// Both maps are cleared before unadvising; an unadvise failure is logged and
				// rethrown.
				observedUnitToDocId.Clear();
				observedUnitToHierarchy.Clear();
				if (observerCookie != 0)
					ErrorHandler.ThrowOnFailure(pRDT.UnadviseRunningDocTableEvents(observerCookie));
			}
			catch (Exception e)
			{
				Tracer.WriteError(e);
				throw;
			}
		}
		#endregion
	}
}
