/*
 * Provides the abstract base for compare documents. The constructor sets the file path, builds a
 * per-document IocServiceProvider from the global one, lets the subclass register services and
 * create its single view, and then wires help, licensed-command, status and action handlers.
 * Command updates go first to this document's own handlers and then to another active document's
 * window; invocation goes the other way round. A status provider resolved from the container
 * drives the shell status bar, but only while this document or a document depending on it is
 * active. Dispose undoes the subscriptions and service registrations and releases the container.
 */
using System;
using System.Drawing;
using System.Reflection;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Devart.CodeEditor;
using Devart.Shell.TextEditor;
using Devart.CodeCompare;
using System.IO;


/// <summary>
/// RegisterServices, CreateView, RegisterActions and ConfigureActionRegistry are virtual calls made
/// from the constructor, so their overrides run before the body of the derived constructor.
/// </summary>
internal abstract class CompareDocumentBase : Document, ICommandTarget, IStatusBarUser
{
	public CompareDocumentBase(string path, IHierarchy hierarchy, INode parent, string name, string typeName) : base(hierarchy, parent, name)
	{
		if (base.FileName != path)
		{
			base.FileName = path;
		}
		base.IsNew = false;
		this.serviceProvider = new IocServiceProvider(ServiceManager.GetService<IocServiceProvider>());
		this.commandTargetHelper = new CommandTargetHelper();
		// This has to come before the Resolve calls below, because ActionRegistry only becomes
		// resolvable once RegisterServices has added it to the container.
		this.RegisterServices();
		DocumentView documentView = new DocumentView(StringLookup.GetResourceString(-326492001), GlossaryRes.Design, typeName, typeName, -1);
		this.view = this.CreateView();
		documentView.Control = this.view;
		documentView.Visible = true;
		base.views.Add(documentView);
		// The tab name comes from the view if it gives one, and otherwise from the file name, so
		// "C:\a\b.cs" becomes "b".
		string text = this.view.GetDocumentTypeName();
		if (string.IsNullOrEmpty(text))
		{
			text = Path.GetFileNameWithoutExtension(this.FileName);
		}
		this.name = text;
		this.statusProvider = this.GetServiceProvider().GetService<IocContainer>().Resolve<IStatusProvider>();
		this.statusProvider.StatusChanged += this.OnStatusChanged;
		this.GetServiceProvider().GetService<IocContainer>().Resolve<ICommandTarget>().RegisterCommandHandlers(StringLookup.GetResourceString(-326492020), StringLookup.GetResourceString(-326498020), new CommandHandler(this.OnHelpInvoke), new CommandHandler(this.OnHelpUpdate));
		// Each of these four commands has no invoke handler here and shares the license-gated
		// update handler.
		this.RegisterCommandHandlers(StringLookup.GetResourceString(-326491975), StringLookup.GetResourceString(-326491425), null, new CommandHandler(this.OnLicensedCommandUpdate));
		this.RegisterCommandHandlers(StringLookup.GetResourceString(-326491985), StringLookup.GetResourceString(-326491425), null, new CommandHandler(this.OnLicensedCommandUpdate));
		this.RegisterCommandHandlers(StringLookup.GetResourceString(-326491960), StringLookup.GetResourceString(-326491425), null, new CommandHandler(this.OnLicensedCommandUpdate));
		this.RegisterCommandHandlers(StringLookup.GetResourceString(-326491908), StringLookup.GetResourceString(-326491425), null, new CommandHandler(this.OnLicensedCommandUpdate));
		this.RegisterActions(this.GetServiceProvider().GetService<IocContainer>().Resolve<IActionService>());
		this.ConfigureActionRegistry(this.GetServiceProvider().GetService<IocContainer>().Resolve<ActionRegistry>());
	}
	protected abstract string GetHelpTopic();
	protected abstract IocDocumentView CreateView();
	/// <summary>
	/// Loaded once from an embedded resource and shared by every instance, this bitmap is shown as
	/// the status-bar animation while work is in progress.
	/// </summary>
	private static readonly Bitmap progressAnimation = (Bitmap)Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.GetResourceString(-326491935)));
	public override bool Modified
	{
		get
		{
			// Returns false once Dispose has set the view to null.
			return this.view != null && this.view.Modified;
		}
	}
	public IocServiceProvider GetServiceProvider()
	{
		return this.serviceProvider;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.statusProvider.StatusChanged -= this.OnStatusChanged;
			IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
			// The status bar is cleared only when nothing is active, this document is active, or a
			// document depending on this one is active, so closing a background document leaves
			// the active document's status alone.
			if (activeDocument == null || activeDocument == this || (activeDocument is IDependedDocument && ((IDependedDocument)activeDocument).ParentDocument == this))
			{
				this.SetStatus(StringLookup.GetResourceString(-326492157), false);
			}
			this.serviceProvider.RemoveService(typeof(ICommandTarget));
			this.serviceProvider.RemoveService(typeof(IDocument));
			this.serviceProvider.GetService<IocContainer>().Dispose();
			// Nulling these fields after the container is disposed makes Modified return false
			// from then on.
			this.serviceProvider = null; this.commandTargetHelper = null; this.view = null;
		}
		base.Dispose(disposing);
	}
	protected virtual void RegisterServices()
	{
		this.serviceProvider.AddService(typeof(IDocument), this);
		this.serviceProvider.AddService(typeof(ICommandTarget), this);
		this.serviceProvider.GetService<IocContainer>().Add(typeof(ActionRegistry), typeof(ActionRegistry));
		this.serviceProvider.GetService<IocContainer>().Add(typeof(IShortcutProvider), typeof(ShortcutProvider));
	}
	protected virtual void RegisterActions(IActionService app)
	{
	}

	protected virtual void ConfigureActionRegistry(ActionRegistry service)
	{
	}
	private void OnHelpInvoke(ICommand command, ref CommandStatus status, object param)
	{
		OnlineDocumentationHelper.ShowHelp(this.GetHelpTopic());
		status = CommandStatus.Handled;
	}
	private void OnHelpUpdate(ICommand command, ref CommandStatus status, object param)
	{
		// All commands are enabled, but only those with Toggle behaviour are also made visible.
		if (command.Behaviour == CommandBehaviour.Toggle)
		{
			command.Visible = true;
		}
		command.Enabled = true;
		status = CommandStatus.Handled;
	}
	private void OnLicensedCommandUpdate(ICommand command, ref CommandStatus status, object param)
	{
		// If the license check fails, the command is disabled and marked Handled; if it passes,
		// the status is left unchanged so that other handlers decide.
		if (!GlobalServices.ServiceProvider.GetService<IocContainer>().Resolve<ILicenseChecker>().CheckLicense(ProFeature.XmlSchemaDownload))
		{
			command.Enabled = false;
			status = CommandStatus.Handled;
		}
	}
	public virtual string ShortcutContext
	{
		get
		{
			// Returns the shortcut context of another active document's active view control, and
			// an empty string when this document is active or there is no suitable target.
			IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
			if (activeDocument != this && activeDocument != null && activeDocument.Window is ICommandTarget && activeDocument.Window.ActiveView.Control is ICommandTarget)
			{
				return ((ICommandTarget)activeDocument.Window.ActiveView.Control).ShortcutContext;
			}
			return string.Empty;
		}
	}
	public void RegisterCommandHandlers(string group, string name, CommandHandler onInvoke, CommandHandler onUpdate)
	{
		this.commandTargetHelper.RegisterCommandHandlers(group, name, onInvoke, onUpdate);
	}
	/// <summary>
	/// A null command, or an exception during the update, gives Disable. If the own handlers return
	/// anything but Handled, another active document's window is asked; its answer wins unless it
	/// is ResumeNextHandler, in which case the own status is returned.
	/// </summary>
	public CommandStatus UpdateCommand(ICommand command, object arg)
	{
		if (command != null)
		{
			try
			{
				CommandStatus commandStatus = this.commandTargetHelper.UpdateCommand(command, arg);
				if (commandStatus == CommandStatus.Handled)
				{
					return commandStatus;
				}
				IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
				if (activeDocument != this && activeDocument != null && activeDocument.Window is ICommandTarget)
				{
					CommandStatus commandStatus2 = ((ICommandTarget)activeDocument.Window).UpdateCommand(command, arg);
					if (commandStatus2 != CommandStatus.ResumeNextHandler)
					{
						return commandStatus2;
					}
				}
				return commandStatus;
			}
			catch (Exception ex)
			{
				IOperationFailedProvider operationFailedProvider = GlobalServices.
				ServiceProvider.GetService<IocContainer>()
				.TryResolve<IOperationFailedProvider>();
				if (operationFailedProvider != null)
				{
					operationFailedProvider.ShowError(string.Format(StringLookup.GetResourceString(-326492097), command.Group, command.Name), ex);
				}
				else
				{
					Tracer.WriteError(ex);
				}
			}
		}
		return CommandStatus.Disable;
	}
	public CommandStatus InvokeCommand(ICommand command, object arg)
	{
		// Invocation gives another active document's window the first chance and falls back to
		// this document's handlers only when that window does not return Handled.
		IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
		if (activeDocument != this && activeDocument != null && activeDocument.Window is ICommandTarget && ((ICommandTarget)activeDocument.Window).InvokeCommand(command, arg) == CommandStatus.Handled)
		{
			return CommandStatus.Handled;
		}
		return this.commandTargetHelper.InvokeCommand(command, arg);
	}
	public bool UseStatusBar
	{
		// Always true, and the setter ignores assigned values.
		get { return true; }
		set { }
	}
	public void SetInfo()
	{
		if (this.statusProvider != null)
		{
			this.SetStatus(this.statusProvider.Status, this.statusProvider.InProgress);
		}
	}
	private void SetStatus(string text, bool progress)
	{
		if (this.statusProvider != null)
		{
			ServiceManager.StatusBar.SetText(text);
			// Passing progress as true shows the shared animation; false removes it.
			ServiceManager.StatusBar.Animation = (progress ? progressAnimation : null);
		}
	}
	private void OnStatusChanged(object sender, EventArgs e)
	{
		// Status changes are forwarded only while this document, or a document depending on it, is
		// the active one, so a background document cannot overwrite the status bar.
		if (ServiceManager.Documents.ActiveDocument == this || (ServiceManager.Documents.ActiveDocument is IDependedDocument && ((IDependedDocument)ServiceManager.Documents.ActiveDocument).ParentDocument == this))
		{
			this.SetInfo();
		}
	}
	private IocServiceProvider serviceProvider;
	private IocDocumentView view;
	private CommandTargetHelper commandTargetHelper;
	private IStatusProvider statusProvider;
}
