/*
 * Opens the mail client's compose dialog through Simple MAPI, prefilled with one recipient, a
 * sender name, subject, body and optionally one attached file. Send copies the sender, recipient
 * and attachment structures into unmanaged memory, points the message at them and calls
 * MAPISendMail. It then frees those blocks and reports success only when the call returned zero.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart
{
  public class SendMail
  {
    private SendMail()
    {
    }

    [DllImport("mapi32.dll", EntryPoint = "MAPISendMail")]
    private static extern int MAPISendMail
      (IntPtr lhSession, IntPtr hwnd, ref MapiMessage rgMsg, uint flFlags, uint reserved);

    public static bool Send(string mailToAddr, string mailToName, string mailFromName, string mailSubject,
      string mailText, string mailAttachment, IntPtr windowHandle)
    {
      IntPtr mailAttachmentStruct = IntPtr.Zero;

      IntPtr senderStructure;
      IntPtr mailReceipient;

      MapiMessage message = new MapiMessage();

      MapiRecipient sender = new MapiRecipient();
      MapiRecipient recipient = new MapiRecipient();

      sender.ulRecipClass = 0;
      sender.lpszName = mailFromName;

      recipient.ulRecipClass = 1; // 1 is the To field.
      recipient.lpszAddress = "SMTP" + ":" + mailToAddr;
      recipient.lpszName = mailToName;

      senderStructure = Marshal.AllocHGlobal(Marshal.SizeOf(sender));
      Marshal.StructureToPtr(sender, senderStructure, false);

      mailReceipient = Marshal.AllocHGlobal(Marshal.SizeOf(recipient));
      Marshal.StructureToPtr(recipient, mailReceipient, false);

      message.lpszSubject = mailSubject;
      message.lpszNoteText = mailText;

      message.lpOriginator = senderStructure;
      message.nRecipCount = 1;
      message.lpRecips = mailReceipient;

      if (mailAttachment != null)
      {
        MapiFile attachment = new MapiFile();
        attachment.ulReserved = 0xFFFFFFFF;
        attachment.lpszPathName = mailAttachment;
        mailAttachmentStruct = Marshal.AllocHGlobal(Marshal.SizeOf(attachment));
        Marshal.StructureToPtr(attachment, mailAttachmentStruct, false);

        message.nFileCount = 1;
        message.lpFiles = mailAttachmentStruct;
      }

      // MAPI_DIALOG makes the client show its compose window for the user to edit and send, rather
      // than sending silently.
      const int MAPI_DIALOG = 0x00000008;

      // Stays -1 if the native call throws, so Send then returns false; the exception is only
      // traced.
      int retCode = -1;

      try
      {
        retCode = MAPISendMail(IntPtr.Zero, windowHandle, ref message, MAPI_DIALOG, 0);
      }
      catch (Exception exc)
      {
        ServiceManager.TraceException(null, exc);
      }

      // The frees run whether or not the call threw, because the catch absorbs it; the attachment
      // block exists only when a path was given.
      Marshal.FreeHGlobal(senderStructure);
      Marshal.FreeHGlobal(mailReceipient);
      if (mailAttachment != null)
        Marshal.FreeHGlobal(mailAttachmentStruct);

      return retCode == 0;
    }
  }
}
