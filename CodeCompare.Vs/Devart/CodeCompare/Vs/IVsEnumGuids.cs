/*
 * Declares the COM interface for enumerating GUIDs in batches; its interface identifier is fixed
 * by the Guid attribute.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.CodeCompare.Vs
{
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("BEC804F7-F5DE-4F3E-8EBB-DAB26649F33F")]
  public interface IVsEnumGuids
  {
    /// <summary>
    /// PreserveSig makes Next and Skip return their HRESULT as an int instead of throwing, so a
    /// partial batch reaches the caller. pceltFetched tells how many of the celt slots in rgelt
    /// were filled. Failures in Reset and Clone surface as exceptions.
    /// </summary>
    [PreserveSig]
    int Next([In, ComAliasName("OLE.ULONG")] uint celt,
      [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] rgelt,
      [ComAliasName("OLE.ULONG")] out uint pceltFetched);

    [PreserveSig]
    int Skip([In, ComAliasName("OLE.ULONG")] uint celt);

    void Reset();

    void Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumGuids ppEnum);
  }
}
