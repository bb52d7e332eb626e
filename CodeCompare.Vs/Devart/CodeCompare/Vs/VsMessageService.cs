/*
 * Shows messages and prompts through Visual Studio's shell message boxes. The ShowMessage
 * overloads funnel into one method, defaulting to a null title and the Information icon, and that
 * method maps the Windows Forms icon to a shell icon. Prompts use the query icon and the first
 * button as default.
 */
using System;
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.CodeCompare.Vs;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = System.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
	public class VsMessageService : IMessageService
	{
		private readonly IocServiceProvider serviceProvider;

		public VsMessageService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public void ShowMessage(string message)
		{
			ShowMessage(message, null, MessageBoxIcon.Information);
		}

		public void ShowMessage(string message, string title)
		{
			ShowMessage(message, title, MessageBoxIcon.Information);
		}

		public void ShowMessage(string message, MessageBoxIcon iconType)
		{
			ShowMessage(message, null, iconType);
		}

		public void ShowMessage(string message, string title, MessageBoxIcon iconType)
		{
			OLEMSGICON vsIconType;
			// Information, Warning, Question and Error map to their shell counterparts; any other
			// value, such as None, shows no icon.
			switch (iconType)
			{
				case MessageBoxIcon.Information:
					vsIconType = OLEMSGICON.OLEMSGICON_INFO;
					break;
				case MessageBoxIcon.Warning:
					vsIconType = OLEMSGICON.OLEMSGICON_WARNING;
					break;
				case MessageBoxIcon.Question:
					vsIconType = OLEMSGICON.OLEMSGICON_QUERY;
					break;
				case MessageBoxIcon.Error:
					vsIconType = OLEMSGICON.OLEMSGICON_CRITICAL;
					break;
				default:
					vsIconType = OLEMSGICON.OLEMSGICON_NOICON;
					break;
			}
			VsShellUtilities.ShowMessageBox(serviceProvider, message, title, vsIconType, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
		}

		public bool ShowPromptYesNo(string message)
		{
			return ShowPromptYesNo(message, null);
		}

		public bool ShowPromptYesNo(string message, string title)
		{
			// Yes/no goes through PromptYesNo with the IVsUIShell taken from the provider,
			// returning true for yes.
			return VsShellUtilities.PromptYesNo(message, title, OLEMSGICON.OLEMSGICON_QUERY, serviceProvider.GetService(typeof(IVsUIShell)) as IVsUIShell);
		}

		public int ShowPromptYesNoCancel(string message)
		{
			return ShowPromptYesNoCancel(message, null);
		}

		public int ShowPromptYesNoCancel(string message, string title)
		{
			// Returns the raw button result from the shell, so the caller can tell yes, no and
			// cancel apart.
			return VsShellUtilities.ShowMessageBox(serviceProvider, message, title, OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_YESNOCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
		}

		public bool ShowPromptOkCancel(string message, string title)
		{
			// Any result other than 2 yields true.
			return VsShellUtilities.ShowMessageBox(serviceProvider, message, title, OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST) != 2;
		}
	}
}
