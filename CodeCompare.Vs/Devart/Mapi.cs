/*
 * Declares the Simple MAPI structures for a message, its recipients and its attachments in interop
 * layout, so field order must stay as written. Strings marshal as ANSI string pointers, while
 * recipients, originator and attachments are raw pointers. lpRecips and lpFiles point to arrays
 * whose lengths are given by nRecipCount and nFileCount, so callers must allocate and fill that
 * unmanaged memory themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart
{
  internal struct MapiFileDesc
  {
    public uint ulReserved;
    public uint flFlags;
    public uint nPosition;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszPathName;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszFileName;
    public IntPtr lpFileType;
  }

  public struct MapiMessage
  {
    public uint ulReserved;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszSubject;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszNoteText;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszMessageType;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszDateReceived;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszConversationID;
    public uint flFlags;
    public IntPtr lpOriginator;
    public uint nRecipCount;
    public IntPtr lpRecips;
    public uint nFileCount;
    public IntPtr lpFiles;
  }

  internal struct MapiRecipDesc
  {
    public uint ulReserved;
    public uint ulRecipClass;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszName;
    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszAddress;
    public uint ulEIDSize;
    public IntPtr lpEntryID;
  }
}
