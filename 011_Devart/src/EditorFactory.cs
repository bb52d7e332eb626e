/*
 * Turns a Visual Studio window frame into a text editor: a compare-ready frame gets a WPF editor
 * adapter, and any other frame, or one whose wrapping threw, gets a plain window-frame editor
 * unless the frame is closed silently.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell.Interop;

internal sealed class EditorFactory : IVsTextEditorFactory
{
	public EditorFactory()
	{
	}
	public ITextEditorEx WrapTextEditor(IServiceProvider serviceProvider, IVsWindowFrame frame)
	{
		try
		{
			if (VsDocumentUtils.IsCompareFrameReady(frame))
			{
				return new VsWpfEditorAdapter(serviceProvider, frame);
			}
		}
		catch (Exception ex)
		{
			string extension = ResourceStrings.ResolveString(-971268505);
			string editorGuid = ResourceStrings.ResolveString(-971268505);
			// The extension and editor GUID only feed the error text, so if reading them throws,
			// the resource-string defaults stay.
			try
			{
				extension = Path.GetExtension(VsDocumentUtils.GetFrameFilePath(frame));
				editorGuid = VsDocumentUtils.GetEditorGuid(frame).ToString();
			}
			catch
			{
			}
			NotSupportedEditorException notSupported = ex.InnerException as NotSupportedEditorException;
			// Only an inner NotSupportedEditorException for an extension the language-service
			// check accepts closes the frame and returns null instead of a fallback editor.
			if (notSupported != null && VsLanguageServiceUtils.ShouldBeSlientlyClosed(extension.ToLowerInvariant()))
			{
				frame.CloseFrame(0x10100u);
				return null;
			}
			string error = string.Format(CultureInfo.CurrentCulture, ResourceStrings.ResolveString(-971266913), extension, editorGuid);
			// A MessageException is rewrapped with its message appended and shown in a message
			// box; other failures pass the formatted text to the operation-failed service when one
			// is registered.
			if (ex is MessageException)
			{
				ex = new MessageException(error + ResourceStrings.ResolveString(-971266884) + ex.Message);
				CustomMessageBox.Show(string.Format(ResourceStrings.ResolveString(-971266909), extension.Replace(ResourceStrings.ResolveString(-971271677), string.Empty).ToUpperInvariant()), ResourceStrings.ResolveString(-971267506), CustomMessageBoxButtons.Ok, MessageBoxIcon.Error);
			}
			else
			{
				ex = new MessageException(error);
				if (serviceProvider.GetService(typeof(IOperationFailedProvider)) != null)
				{
					(serviceProvider.GetService(typeof(IOperationFailedProvider)) as IOperationFailedProvider).ShowError(ex);
				}
			}
			Tracer.WriteError(ex);
		}

		return new WindowFrameEditor(serviceProvider, frame);
	}
}
