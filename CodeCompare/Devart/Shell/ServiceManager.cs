/*
 * Keeps one object per service type in a static dictionary, and every access locks that
 * dictionary, so services can be added and read from any thread. Lookups go through
 * GetService(Type); TryGetService<T> casts the result to T, and GetService<T> throws when that
 * cast gives null. The named properties are shortcuts over these, and all of them throw except
 * Shortcuts. HandleExceptionThreadSafe logs an error and then shows it through the window and
 * message box services when they are present.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell
{
	/// <summary>
	/// The shell's service locator: services by type, with shortcuts to the standard ones, and
	/// the shell-wide error handling.
	/// </summary>
	public static class ServiceManager
	{
		private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static IDocumentService Documents
		{
			get { return GetService<IDocumentService>(); }
		}

		public static IWindowService Windows
		{
			get { return GetService<IWindowService>(); }
		}

		public static IMessageBoxService Messages
		{
			get { return GetService<IMessageBoxService>(); }
		}

		public static ICommandService Commands
		{
			get { return GetService<ICommandService>(); }
		}

		public static ICommandBarService CommandBars
		{
			get { return GetService<ICommandBarService>(); }
		}

		public static IUIContextsService UIContexts
		{
			get { return GetService<IUIContextsService>(); }
		}

		public static IShortcutManager Shortcuts
		{
			// Uses TryGetService, so this returns null rather than throwing when no shortcut
			// manager is registered.
			get { return TryGetService<IShortcutManager>(); }
		}

		public static IOptionService Options
		{
			get { return GetService<IOptionService>(); }
		}

		public static IStatusBarService StatusBar
		{
			get { return GetService<IStatusBarService>(); }
		}

		public static IVisualStyleService VisualStyle
		{
			get { return GetService<IVisualStyleService>(); }
		}

		public static IImageService Images
		{
			get { return GetService<IImageService>(); }
		}

		public static ITextEditorService TextEditors
		{
			get { return GetService<ITextEditorService>(); }
		}

		public static IErrorListService ErrorList
		{
			get { return GetService<IErrorListService>(); }
		}

		public static void AddService(Type serviceType, object service)
		{
			// Indexer assignment replaces any service already registered for the type, so the last
			// registration wins.
			lock (services)
				services[serviceType] = service;
		}

		public static void RemoveService(Type serviceType)
		{
			lock (services)
				services.Remove(serviceType);
		}

		public static bool IsServiceLoaded(Type serviceType)
		{
			lock (services)
				return services.ContainsKey(serviceType);
		}

		public static object GetService(Type serviceType)
		{
			lock (services)
			{
				object service;
				services.TryGetValue(serviceType, out service);
				return service;
			}
		}

		/// <summary>Throws when the service is not loaded.</summary>
		public static T GetService<T>() where T : class
		{
			T service = TryGetService<T>();
			if (service == null)
				throw new InvalidOperationException("Service is not loaded: " + typeof(T).FullName);
			return service;
		}

		public static T TryGetService<T>() where T : class
		{
			// The as cast gives null both when nothing is registered and when the registered
			// object does not implement T.
			return GetService(typeof(T)) as T;
		}

		public static void TraceException(object sender, Exception exception)
		{
			Tracer.WriteError(exception);
		}

		/// <summary>
		/// Logs the error and shows its message, on the main window's thread when called from
		/// another one.
		/// </summary>
		public static void HandleExceptionThreadSafe(object sender, Exception exception)
		{
			IWindowService windows = TryGetService<IWindowService>();
			// The owner is used only when the dialog owner is a Control; a disposed one is
			// dropped, so no BeginInvoke or message box targets a destroyed window.
			Control owner = windows != null ? windows.DialogOwner as Control : null;
			if (owner != null && owner.IsDisposed)
				owner = null;
			// Called from another thread, the method re-posts itself to the owner's thread and
			// returns at once. The posted call then sees InvokeRequired as false, and it logs and
			// shows the message on the UI thread.
			if (owner != null && owner.InvokeRequired)
			{
				owner.BeginInvoke(new Action<object, Exception>(HandleExceptionThreadSafe), sender, exception);
				return;
			}
			TraceException(sender, exception);
			IMessageBoxService messages = TryGetService<IMessageBoxService>();
			// Without a message box service the error is only logged.
			if (messages != null)
				messages.ShowMessage(owner, exception.Message);
		}

		/// <summary>Removes every service (used when the shell shuts down).</summary>
		internal static void Clear()
		{
			lock (services)
				services.Clear();
		}
	}
}
