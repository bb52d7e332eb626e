/*
 * Implements the compare message service over the studio's ShowCustomMessage, always owned by the
 * dialog owner window and labelled with glossary button texts. Each prompt passes its button array
 * and reads the result as the index of the pressed button, 0 being the first.
 */
using System.Windows.Forms;

using Devart.Shell;

/// <summary>Shows messages and prompts through the studio message service.</summary>
internal sealed class MessageService : Devart.Shell.Compare.IMessageService
{
	// constructors
	public MessageService()
	{
	}

	// IMessageService members
	public void ShowMessage(string message)
	{
		ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, message);
	}

	public void ShowMessage(string message, string caption)
	{
		// A captioned message uses the Asterisk icon.
		ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, caption, new string[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
	}

	public void ShowMessage(string message, MessageBoxIcon icon)
	{
		ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, null, new string[] { GlossaryRes.OkButton }, 0, 0, icon);
	}

	public void ShowMessage(string message, string caption, MessageBoxIcon icon)
	{
		ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, caption, new string[] { GlossaryRes.OkButton }, 0, 0, icon);
	}

	public bool ShowPromptYesNo(string message)
	{
		// True only for index 0, the Yes button; No or any other result gives false.
		return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Question) == 0;
	}

	public bool ShowPromptYesNo(string message, string caption)
	{
		return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, caption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Question) == 0;
	}

	public int ShowPromptYesNoCancel(string message)
	{
		// The button index becomes a WinForms DialogResult code.
		return ToDialogResultCode(ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 2, 2, MessageBoxIcon.Question));
	}

	public int ShowPromptYesNoCancel(string message, string caption)
	{
		return ToDialogResultCode(ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, caption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 2, 2, MessageBoxIcon.Question));
	}

	public bool ShowPromptOkCancel(string message, string caption)
	{
		// True only when the OK button, index 0, is pressed.
		return ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, message, caption, new string[] { GlossaryRes.OkButton, GlossaryRes.CancelButton }, 0, 1, MessageBoxIcon.Question) == 0;
	}

	// methods
	private int ToDialogResultCode(int buttonIndex)
	{
		// For example, index 0 gives (int)DialogResult.Yes, which is 6; index 1 gives No, 7; index
		// 2 or any other value, such as -1, gives Cancel, 2.
		switch (buttonIndex)
		{
			case 0:
				return (int)DialogResult.Yes;
			case 1:
				return (int)DialogResult.No;
			default:
				return (int)DialogResult.Cancel;
		}
	}
}
