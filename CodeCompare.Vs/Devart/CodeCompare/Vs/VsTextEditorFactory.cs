/*
 * Wraps a document frame's editor for use in a comparison. A supported frame gets a
 * VsWpfEditorAdapter, and any other frame gets a VsEditorStub. When building the adapter throws,
 * the file extension and editor type GUID are collected for the message. For certain extensions,
 * where the inner exception is NotSupportedEditorException, the frame is closed silently.
 * Otherwise the error is shown to the user and written to the trace log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;
using Tracer = Devart.Common.Tracer;

namespace Devart.CodeCompare.Vs {
	internal class VsTextEditorFactory : IVsTextEditorFactory {


		#region IVsTextEditorFactory Members

		public ITextEditorEx WrapTextEditor(IServiceProvider serviceProvider, IVsWindowFrame docFrame) {
			try {
				// A frame that is not supported, and raises no exception, falls through to the
				// stub at the end.
				if (VsDocumentUtils.IsFrameSupported(docFrame)) {
					return new VsWpfEditorAdapter(serviceProvider, docFrame);
				}
			}
			catch (Exception ex) {
				// The "unknown" defaults remain if reading the moniker or editor GUID throws.
				string shortFileType = "unknown";
				string tooltipFileType = "unknown";
				try {
					shortFileType = Path.GetExtension(VsDocumentUtils.GetDocumentMoniker(docFrame));
					tooltipFileType = VsDocumentUtils.GetDocumentEditorTypeGuid(docFrame).ToString();
				}
				catch { }

				// Closes the frame without saving and returns null instead of a stub, so callers
				// must handle a null editor.
				if (ex.InnerException is NotSupportedEditorException && VsLanguageServiceUtils.ShouldBeSlientlyClosed(shortFileType.ToLowerInvariant())) {
					docFrame.CloseFrame((uint)__FRAMECLOSE.FRAMECLOSE_NoSave);
					return null;
				}

				string message = string.Format(CultureInfo.CurrentCulture, "Cannot open editor {0} ({1})", shortFileType, tooltipFileType);
				// A MessageException shows a message box naming the extension without its dot, in
				// upper case. Any other exception is reported through IOperationFailedProvider,
				// but only if that service is registered. Both cases are traced below.
				if (ex is MessageException) {
					ex = new MessageException(message + ": " + ex.Message);
					CustomMessageBox.Show(string.Format("{0} file cannot be opened for comparison. Possible solutions:\r\n\r\nRestore Visual Studio, if you are unable to open a separate file of this type.\r\n\r\nOtherwise, contact us by email: support@vendor.example with the files from the following folder attached:\r\n\r\n%appdata%\\Devart\\Code Compare\\Logs", shortFileType.Replace(".", string.Empty).ToUpperInvariant()), @"Code Compare — Unable to open file", CustomMessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else {
					ex = new MessageException(message);
					if (serviceProvider.GetService(typeof(IOperationFailedProvider)) != null)
						((IOperationFailedProvider)serviceProvider.GetService(typeof(IOperationFailedProvider))).ShowError(ex);
				}
				Tracer.WriteError(ex);
			}

			// Reached for unsupported frames and for every failure except the silent close.
			return new VsEditorStub(serviceProvider, docFrame);
		}

		#endregion
	}
}
