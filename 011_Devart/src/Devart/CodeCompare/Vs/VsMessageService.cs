/*
 * Shows messages and prompts through the Visual Studio shell's message boxes. Each overload fills
 * in a null title or the Asterisk icon, then passes the call to a fuller overload.
 */
using Devart.Shell.Compare;
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common.IoC;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Message service for Visual Studio
	/// </summary>
	public class VsMessageService : IMessageService
	{
		readonly IocServiceProvider _serviceProvider;

		/// <summary>
		/// Visual studio message service constructor
		/// </summary>
		/// <param name="serviceProvider"></param>
		public VsMessageService(IocServiceProvider serviceProvider)
		{
			this._serviceProvider = serviceProvider;
		}

		public void ShowMessage(string message)
		{
			ShowMessage(message, null, MessageBoxIcon.Asterisk);
		}

		public void ShowMessage(string message, string title)
		{
			ShowMessage(message, title, MessageBoxIcon.Asterisk);
		}

		public void ShowMessage(string message, MessageBoxIcon iconType)
		{
			ShowMessage(message, null, iconType);
		}

		public void ShowMessage(string message, string title, MessageBoxIcon iconType)
		{
			OLEMSGICON icon;
			// Maps the WinForms icon to its OLE counterpart; any other value, such as None, shows
			// no icon.
			switch (iconType)
			{
				case MessageBoxIcon.Asterisk:
					icon = OLEMSGICON.OLEMSGICON_INFO;
					break;
				case MessageBoxIcon.Hand:
					icon = OLEMSGICON.OLEMSGICON_CRITICAL;
					break;
				case MessageBoxIcon.Question:
					icon = OLEMSGICON.OLEMSGICON_QUERY;
					break;
				case MessageBoxIcon.Exclamation:
					icon = OLEMSGICON.OLEMSGICON_WARNING;
					break;
				default:
					icon = OLEMSGICON.OLEMSGICON_NOICON;
					break;
			}

			// The IoC provider is cast to System.IServiceProvider at runtime; if it doesn't
			// implement that interface, the cast throws InvalidCastException.
			VsShellUtilities.ShowMessageBox(
				(System.IServiceProvider)_serviceProvider,
				message,
				title,
				icon,
				OLEMSGBUTTON.OLEMSGBUTTON_OK,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
		}

		public bool ShowPromptYesNo(string message)
		{
			return ShowPromptYesNo(message, null);
		}

		public bool ShowPromptYesNo(string message, string title)
		{
			// Unlike the other prompts, this one gets IVsUIShell from the provider, and the result
			// is already a bool.
			return VsShellUtilities.PromptYesNo(message, title, OLEMSGICON.OLEMSGICON_QUERY,
				_serviceProvider.GetService(typeof(IVsUIShell)) as IVsUIShell);
		}

		public int ShowPromptYesNoCancel(string message)
		{
			return ShowPromptYesNoCancel(message, null);
		}

		public int ShowPromptYesNoCancel(string message, string title)
		{
			// Returns the raw dialog result code, so the caller must tell Yes, No and Cancel apart
			// itself.
			return VsShellUtilities.ShowMessageBox((System.IServiceProvider)_serviceProvider, message, title,
				OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_YESNOCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
		}

		public bool ShowPromptOkCancel(string message, string title)
		{
			// 2 is the standard Win32 IDCANCEL result, so Cancel, or closing the box, gives false;
			// OK gives true.
			return (VsShellUtilities.ShowMessageBox((System.IServiceProvider)_serviceProvider, message, title,
				OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST) != 2) ? true : false;
		}
	}
}
