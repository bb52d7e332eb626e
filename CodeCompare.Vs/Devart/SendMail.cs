using System;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart
{
  #region Structures

  /// <summary>
  /// Field order and widths follow the native MAPI recipient layout. The LPStr strings are
  /// marshalled as ANSI, which matches the CharSet.Ansi import, whatever CharSet.Auto says.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public struct MapiRecipDesc
  {
    public uint ulReserved;
    public uint ulRecipClass;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszName;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszAddress;

    public uint ulEIDSize;
    public IntPtr lpEntryID;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public struct MapiFileDesc
  {
    public uint ulReserved;
    public uint flFlags;
    public uint nPosition;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszPathName;
    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszFileName;
    public IntPtr lpFileType;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public struct MapiMessage
  {
    public uint ulReserved;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszSubject;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszNoteText;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszMessageType;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszDateReceived;

    [MarshalAs(UnmanagedType.LPStr)]
    public String lpszConversationID;

    public uint flFlags;
    public IntPtr lpOriginator;
    public uint nRecipCount;
    public IntPtr lpRecips;
    public uint nFileCount;
    public IntPtr lpFiles;
  }

  #endregion

  /// <summary>
  /// This class contains functions to send e-mail and files.
  /// </summary>
  public class SendMail
  {
    #region Constants

    private const int MAPI_ORIG = 0;
    private const int MAPI_TO = 1;
    private const int MAPI_CC = 2;
    private const int MAPI_BCC = 3;
    private const uint MAPI_DIALOG = 8;
    private const uint MAPI_OLE_STATIC = 2;

    #endregion

    #region DLL Imports

    // Mail sending using MAPI. Used as variant of sending mails via System.Mail.SmtpMail
    // because this class uses events while MAPI works synchronously which is important for us
    //   http://support.microsoft.com/default.aspx?scid=kb;EN-US;q310130
    [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
    private static extern int MAPISendMail(
        IntPtr lhSession,
        IntPtr handle,
        ref MapiMessage lpMessage,
        uint flFlags,
        uint ulReserved);

    #endregion

    #region Constructors

    /// <summary>
    /// The constructor is private because the class is used only through the static Send.
    /// </summary>
    private SendMail()
    {
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Sends E-Mail to the specified recipient
    /// </summary>
    /// <param name="mailToAddr">The receiving address of the message.</param>
    /// <param name="mailToName">The receiving name of the message.</param>
    /// <param name="mailSubject">Specifies the subject for the Mapi mail.</param>
    /// <param name="mailFromName">The sender's name of the message. </param>
    /// <param name="mailText">The message text.</param>
    /// <param name="mailAttachment">The name of the attachment.</param>
    /// <param name="windowHandle">The handle of the Windows that is a parent for the standard Mail form.</param>
    /// <returns>This method returns true (if the mail message was successfully sent or placed in the user's e - mail folder) and false (if the mail message was not sent).</returns>
    public static bool Send(string mailToAddr, string mailToName, string mailFromName,
      string mailSubject, string mailText, string mailAttachment, IntPtr windowHandle)
    {
      // Every buffer allocated below is freed after the call, even if the call throws, because the
      // exception is caught first.
      MapiMessage msg = new MapiMessage();

      // Mail message's originator info structure (empty values)
      MapiRecipDesc mailOriginator = new MapiRecipDesc();

      // Mail message's receiver info structure
      MapiRecipDesc mailReceiver = new MapiRecipDesc();

      // Mail message file attachment structure
      IntPtr ptrMapiFileDesc = IntPtr.Zero;

      // Set originator stuff
      mailOriginator.ulRecipClass = (uint)MAPI_ORIG;
      mailOriginator.lpszName = mailFromName;

      // Set receiver stuff
      mailReceiver.ulRecipClass = (uint)MAPI_TO;
      // The "SMTP:" prefix makes the client treat the text as an internet address instead of
      // resolving it as an address-book name.
      mailReceiver.lpszAddress = "SMTP:" + mailToAddr;
      mailReceiver.lpszName = mailToName;

      // Allocate memory for originator data
      IntPtr ptrMapiOriginator = Marshal.AllocHGlobal(Marshal.SizeOf(mailOriginator));
      // fDeleteOld is false because the buffer comes straight from AllocHGlobal and holds nothing
      // to release.
      Marshal.StructureToPtr(mailOriginator, ptrMapiOriginator, false);

      // Allocate memory for receiver data
      IntPtr ptrMapiReceiver = Marshal.AllocHGlobal(Marshal.SizeOf(mailReceiver));
      Marshal.StructureToPtr(mailReceiver, ptrMapiReceiver, false);

      // Set up subject and text data
      msg.lpszSubject = mailSubject;
      msg.lpszNoteText = mailText;

      // Set up recipients
      msg.lpOriginator = ptrMapiOriginator; // Pass originator info
      msg.nRecipCount = 1; // Count recipients
      msg.lpRecips = ptrMapiReceiver; // Pass recipients

      // With no attachment, nFileCount stays 0 and lpFiles stays zero, so the message carries no
      // files.
      if (mailAttachment != null)
      {
        MapiFileDesc mapiAttach = new MapiFileDesc();
        // Prepare file attachment stuff
        mapiAttach.nPosition = 0xFFFFFFFF; // Position is NULL
        mapiAttach.lpszPathName = mailAttachment; // Full path to file and it's name

        // File attachment memory allocation         
        ptrMapiFileDesc = Marshal.AllocHGlobal(Marshal.SizeOf(mapiAttach));
        Marshal.StructureToPtr(mapiAttach, ptrMapiFileDesc, false);

        // Pass it to structure
        msg.nFileCount = 1; // Count attachments
        msg.lpFiles = ptrMapiFileDesc; // Pass attachments
      }

      // ret keeps -1 if the call throws, for example when mapi32.dll cannot be loaded, so Send
      // then returns false.
      int ret = -1;
      // Try to send the mail
      try
      {
        // MAPI_DIALOG opens the mail client's compose window, so the call blocks until the user
        // sends or cancels. windowHandle becomes that window's parent.
        ret = MAPISendMail(IntPtr.Zero, windowHandle, ref msg, MAPI_DIALOG, 0);
      }
      catch (Exception e)
      {
        ServiceManager.TraceException(null, e);
      }


      // Deallocate originator memory space
      Marshal.FreeHGlobal(ptrMapiOriginator);

      // Deallocate Receiver memory space
      Marshal.FreeHGlobal(ptrMapiReceiver);

      // Deallocate FileDesc memory space
      if (mailAttachment != null)
        Marshal.FreeHGlobal(ptrMapiFileDesc);

      // Zero is the MAPI success code. Every other code, including the user cancelling the dialog,
      // gives false.
      return ret == 0; // error code for MAPISendMail

    }
    #endregion

  }
}
