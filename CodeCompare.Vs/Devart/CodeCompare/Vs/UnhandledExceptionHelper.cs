/*
 * Installs process-wide hooks for unhandled exceptions: the AppDomain event, the WinForms
 * thread-exception event and the Visual Studio operation-failed delegate. Each exception is passed
 * through the registered ErrorHandlerBase list, which can suppress it, classify it as a message or
 * fatal error, or supply text and product info. The result goes to reportDelegate, which by
 * default is ShowErrorReport; that shows either a plain message or an UnexpectedError report form.
 * Initialize must run first, because it stores the service provider that ShowErrorReport uses.
 */
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Devart.CodeCompare.Vs {
	public sealed class UnhandledExceptionHelper {
		public delegate void ReportExceptionDelegate(object sender, Exception ex, bool terminating, bool fatal, bool showMessage);
		static IocServiceProvider serviceProvider = null;

		/// <summary>
		/// Shared by all callers, and order matters: the first handler that answers true decides
		/// suppression, message and fatal status, while product info is searched from the last
		/// handler back.
		/// </summary>
		static List<ErrorHandlerBase> errorHandlers = new List<ErrorHandlerBase>();
		/// <summary>
		/// Never null, because the setter falls back to ShowErrorReport.
		/// </summary>
		static ReportExceptionDelegate reportDelegate = ShowErrorReport;
		static UnhandledExceptionHelper instance;
		/// <summary>
		/// Once a terminating exception has been reported, SyncUnhandledException ignores every
		/// later one.
		/// </summary>
		static bool fatalErrorReported;

		/// <summary>
		/// When this is set, ThreadException forwards each exception to it and leaves the report
		/// form to it.
		/// </summary>
		static ThreadExceptionEventHandler previousThreadExceptionHandler;
		static bool handlersInstalled;

		UnhandledExceptionHelper() {
		}

		internal static IocServiceProvider ServiceProvider {
			get { return serviceProvider; }
		}

		public static UnhandledExceptionHelper Instance {
			get {
				if (instance == null)
					instance = new UnhandledExceptionHelper();

				return instance;
			}
		}

		public static IList<ErrorHandlerBase> ErrorHandlers {
			get { return errorHandlers; }
		}

		public static ReportExceptionDelegate ReportDelegate {
			get { return reportDelegate; }
			set {
				if (value == null) {
					reportDelegate = ShowErrorReport;
				}
				else {
					reportDelegate = value;
				}
			}
		}

		/// <summary>
		/// Handlers are installed only on the first call; later calls only replace the stored
		/// provider.
		/// </summary>
		public static void Initialize(IocServiceProvider serviceProvider, bool overrideWindowProcedures) {
			UnhandledExceptionHelper.serviceProvider = serviceProvider;
			SetupExceptionHandlers();
		}

		/// <summary>
		/// Only the Visual Studio delegate is cleared; the AppDomain and Application subscriptions
		/// stay attached.
		/// </summary>
		public static void Terminate() {
			VsOperationFailedProvider.HandleExceptionDelegate = null;
		}

		public void AddErrorHandler(ErrorHandlerBase handler) {
			if (handler == null)
				throw new ArgumentNullException("handler");
			if (errorHandlers.Contains(handler))
				throw new ArgumentException("The handler is already registered.", "handler");

			errorHandlers.Add(handler);
		}

		public void RemoveErrorHandler(ErrorHandlerBase handler) {
			if (handler == null)
				throw new ArgumentNullException("handler");
			if (!errorHandlers.Contains(handler))
				throw new ArgumentException("The handler is not registered.", "handler");

			errorHandlers.Remove(handler);
		}

		/// <summary>
		/// Returns false when no handlers are registered.
		/// </summary>
		public bool IsMessageException(object sender, Exception ex) {
			foreach (ErrorHandlerBase handler in errorHandlers)
				if (handler.IsMessageException(sender, ex))
					return true;

			return false;
		}

		internal static void TraceException(object sender, Exception ex) {
			Tracer.WriteError(ex);
		}

		static void SetupExceptionHandlers() {
			if (!handlersInstalled) {
				AppDomain.CurrentDomain.UnhandledException += UnhandledException;

				// This is read before subscribing, so the captured delegate is the one that was in
				// place earlier, not ours.
				previousThreadExceptionHandler = GetCurrentThreadExceptionHandler();
				Application.ThreadException += ThreadException;

				VsOperationFailedProvider.HandleExceptionDelegate = HandleException;

				handlersInstalled = true;
			}
		}

		/// <summary>
		/// Reads the private per-thread handler of WinForms through reflection; if any piece is
		/// missing, it returns null, which means no previous handler.
		/// </summary>
		static ThreadExceptionEventHandler GetCurrentThreadExceptionHandler() {
			Type threadContextType = typeof(Application).GetNestedType("ThreadContext", BindingFlags.NonPublic);
			if (threadContextType == null)
				return null;

			MethodInfo getCurrentMethod = threadContextType.GetMethod("FromCurrent", BindingFlags.NonPublic | BindingFlags.Static);
			if (getCurrentMethod == null)
				return null;

			object current = getCurrentMethod.Invoke(null, null);
			if (current == null)
				return null;

			FieldInfo threadExceptionHandlerField = threadContextType.GetField("threadExceptionHandler", BindingFlags.NonPublic | BindingFlags.Instance);
			if (threadExceptionHandlerField == null)
				return null;

			return threadExceptionHandlerField.GetValue(current) as ThreadExceptionEventHandler;
		}

		static void HandleException(object sender, Exception ex) {
			InternalHandleException(sender, ex, true);
		}

		/// <summary>
		/// A suppressed exception returns before it is traced.
		/// </summary>
		static void InternalHandleException(object sender, Exception ex, bool showReport) {
			foreach (ErrorHandlerBase handler in errorHandlers)
				if (handler.ShouldSuppressException(sender, ex))
					return;

			TraceException(sender, ex);

			// The type check only counts with an empty list, since the loop overwrites the value
			// with each handler's answer: with two handlers answering false, a MessageException
			// ends up false.
			bool messageEx = ex is Devart.Shell.MessageException;
			foreach (ErrorHandlerBase handler in errorHandlers)
				if (messageEx = handler.IsMessageException(sender, ex))
					break;

			if (messageEx) {
				bool show = ex is Devart.Shell.MessageException;
				foreach (ErrorHandlerBase handler in errorHandlers)
					if (show = handler.ShouldShowMessageException(sender, ex))
						break;

				// Rethrows the exception to whoever raised it.
				if (!show)
					throw ex;

				reportDelegate(sender, ex, false, false, true);
			}
			else {
				bool fatal = false;
				foreach (ErrorHandlerBase handler in errorHandlers)
					if (fatal = handler.IsFatalException(sender, ex))
						break;

				// Message exceptions are shown even when showReport is false; only the error
				// report is held back.
				if (showReport)
					reportDelegate(sender, ex, false, fatal, false);
			}
		}

		static void ThreadException(object sender, ThreadExceptionEventArgs e) {
			// With an earlier handler present, showReport is false: the exception is traced and
			// classified, then passed on to that handler.
			InternalHandleException(sender, e.Exception, previousThreadExceptionHandler == null);

			if (previousThreadExceptionHandler != null)
				previousThreadExceptionHandler(sender, e);
		}

		static void UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			// Thread aborts are ignored entirely.
			if (e.ExceptionObject is ThreadAbortException)
				return;

			SafeInvoker.Invoke(new UnhandledExceptionEventHandler(SyncUnhandledException), sender, e);
		}

		static void SyncUnhandledException(object sender, UnhandledExceptionEventArgs e) {
			if (!fatalErrorReported) {
				Exception ex = e.ExceptionObject as Exception;
				// A thrown object that is not an Exception gets a generic wrapper.
				if (ex == null)
					ex = new Exception("Unknown error occured in application.");

				// The terminating path skips the handlers' suppress checks and always reports as
				// fatal.
				if (e.IsTerminating) {
					TraceException(sender, ex);
					fatalErrorReported = true;
					reportDelegate(sender, ex, true, true, false);
				}
				else {
					HandleException(sender, ex);
				}
			}
		}

		static void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage) {
			if (showMessage) {
				string message = null;
				foreach (ErrorHandlerBase handler in errorHandlers) {
					message = handler.GetCustomMessage(ex);
					if (message != null)
						break;
				}
				if (message == null)
					message = ex.Message;

				// IMessageService is used only when the process has a main window and the provider
				// can resolve the service; otherwise a plain MessageBox is shown.
				if (System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle != IntPtr.Zero &&
					serviceProvider.CanResolve(typeof(IMessageService))) {
					serviceProvider.Resolve<IMessageService>().ShowMessage(message, MessageBoxIcon.Hand);
				}
				else {
					MessageBox.Show(message, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			else {
				Common.IProductInfo productInfo = null;
				IList<ErrorHandlerBase> handlers = ErrorHandlers;
				// Walks backwards, so the most recently registered handler that returns product
				// info wins.
				for (int i = handlers.Count - 1; i >= 0; i--) {
					productInfo = handlers[i].GetProductInfo(sender, ex);
					if (productInfo != null)
						break;
				}

				// With no product info, nothing is shown.
				if (productInfo == null)
					return;

				UnexpectedError unexpectedErrorForm = new UnexpectedError(productInfo, ex, sender, terminating, fatal);
				unexpectedErrorForm.ShowReportForm();
			}
		}
	}
}
