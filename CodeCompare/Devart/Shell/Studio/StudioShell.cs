/*
 * Builds and runs a desktop shell around a list of modules. Initialize registers the main form and
 * the shell services with ServiceManager and adds the shell's own commands. Every module then
 * attaches, sets up its UI and, if it handles commands, joins command routing, before the bars and
 * tool windows are built. Each time a document is activated, every registered UI context is
 * checked against that document's command handling, which shows or hides bars and tool windows
 * through UIContextsService. Run wraps the message loop so modules detach in reverse order,
 * options are saved and tracing finishes, however the loop ends. The Find and Find Next handlers
 * share one SearchState.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// The standalone shell. It creates the main window and the shell services, loads the
	/// modules (attach, then set up their UI), builds the menus and toolbars from the command bars
	/// they registered, and runs the window until it is closed. The shell's own commands (help,
	/// update check) are handled here.
	/// </summary>
	public abstract class StudioShell : CommandTargetHelper
	{
		/// <summary>
		/// Supplies the window title and the ordered module list; that order decides attach and UI
		/// setup order, and Run detaches in the reverse order.
		/// </summary>
		private readonly StudioInitParameters parameters;
		/// <summary>
		/// One instance shared by Find and Find Next, so Find Next repeats the text and options of
		/// the last Find.
		/// </summary>
		private readonly SearchState search = new SearchState();
		/// <summary>
		/// Null until Initialize has run; Initialize tests it to skip a second run.
		/// </summary>
		private StudioMainForm mainForm;
		private CommandLine commandLine;
		/// <summary>
		/// Kept in a field so Run can save the options after the window has closed.
		/// </summary>
		private OptionService options;

		protected StudioShell(StudioInitParameters parameters)
		{
			this.parameters = parameters;
		}

		public StudioMainForm MainForm
		{
			get { return this.mainForm; }
		}

		public CommandLine CommandLine
		{
			get { return this.commandLine; }
		}

		protected virtual string DefaultHelpKeyword
		{
			get { return OnlineDocumentationHelper.MainHelpPageUrl; }
		}

		/// <summary>
		/// Handed to OptionService as the group factory; the name is ignored here, so every group
		/// starts with the same defaults unless a subclass overrides this.
		/// </summary>
		public virtual IOptionGroup CreateOptionGroup(string name)
		{
			return new StudioShellOptionGroup();
		}

		/// <summary>
		/// Overridable so a subclass can parse the process command line with other separator
		/// characters.
		/// </summary>
		protected virtual CommandLine CreateCommandLine()
		{
			return new CommandLine('/', ':');
		}

		/// <summary>Creates the window and services and loads the modules; Run calls it when needed.</summary>
		public void Initialize()
		{
			// A second call, such as Run after an explicit Initialize, returns here instead of
			// registering every service and attaching every module again.
			if (this.mainForm != null)
				return;
			// Tracing starts before anything else, and Run's finally block calls Tracer.Finish.
			Tracer.Initialize(ProductPaths.UserAppDataFolder);
			this.commandLine = this.CreateCommandLine();
			// The command line is parsed before any module attaches, so it is already available
			// through CommandLine when Attach runs.
			this.commandLine.Parse(Environment.CommandLine);

			this.mainForm = new StudioMainForm { Text = this.parameters.Title };
			CommandService commands = new CommandService();
			CommandBarService commandBars = new CommandBarService();
			// Document windows live in the main form's DocumentTabs; the DocumentService
			// registered below is built on this WindowService.
			WindowService windows = new WindowService(this.mainForm, this.mainForm.DocumentTabs);
			ServiceManager.AddService(typeof(IMainForm), this.mainForm);
			ServiceManager.AddService(typeof(IocServiceProvider), GlobalServices.ServiceProvider);
			ServiceManager.AddService(typeof(ICommandService), commands);
			ServiceManager.AddService(typeof(ICommandBarService), commandBars);
			// Gets the command bar service because switching a context shows or hides the bars
			// bound to it.
			UIContextsService uiContexts = new UIContextsService(commandBars);
			ServiceManager.AddService(typeof(IUIContextsService), uiContexts);
			ServiceManager.AddService(typeof(IWindowService), windows);
			ServiceManager.AddService(typeof(IDocumentService), new DocumentService(windows));
			ServiceManager.AddService(typeof(IMessageBoxService), new MessageBoxService());
			// Options are read from and saved to Options.txt in the user's application data
			// folder; CreateOptionGroup makes each group.
			this.options = new OptionService(this.CreateOptionGroup, GlobalServices.OptionsStorage, System.IO.Path.Combine(ProductPaths.UserAppDataFolder, "Options.txt"));
			ServiceManager.AddService(typeof(IOptionService), this.options);
			ServiceManager.AddService(typeof(IStatusBarService), new StatusBarService(this.mainForm.StatusBar));
			ServiceManager.AddService(typeof(IVisualStyleService), new VisualStyleService());
			ServiceManager.AddService(typeof(IImageService), new ImageService());
			ServiceManager.AddService(typeof(IShortcutManager), new ShortcutManager());
			ServiceManager.AddService(typeof(ITextEditorService), new TextEditorService());
			ServiceManager.AddService(typeof(IModuleManager), new ModuleManager(this.parameters.Modules));

			// The shell's menus and commands are registered and the shell is added as a command
			// target before any module attaches.
			this.SetupUI(commands, commandBars);
			// Every module attaches before any module sets up its UI, so a module's SetupUI runs
			// after all modules have attached.
			foreach (IModule module in this.parameters.Modules)
				module.Attach();
			foreach (IModule module in this.parameters.Modules)
			{
				module.SetupUI();
				// A module that also implements ICommandTarget is added to command routing right
				// after its UI setup.
				ICommandTarget target = module as ICommandTarget;
				if (target != null)
					commands.AddCommandTarget(target);
			}
			// Bars are built only after every module has registered its bars and commands.
			this.mainForm.BuildCommandBars(commands, commandBars);
			// Tool windows are created after the bars, so every tool window a module bound to a
			// context in SetupUI is known by now.
			this.CreateToolWindows(uiContexts);
			this.mainForm.FormClosing += this.OnMainFormClosing;
			// The handler captures the local command and UI context services, so every later
			// activation uses these same instances.
			ServiceManager.Documents.DocumentActivated += document => this.UpdateUIContexts(document, commands, uiContexts);
		}

		/// <summary>
		/// A UI context is named after a command group; it is active while the active document (or
		/// the document it belongs to) handles commands of that group.
		/// </summary>
		private void UpdateUIContexts(IDocument document, ICommandService commands, UIContextsService uiContexts)
		{
			// A dependent document that has a parent is judged by its parent's command handling.
			IDependedDocument depended = document as IDependedDocument;
			if (depended != null && depended.ParentDocument != null)
				document = depended.ParentDocument;
			ICommandTarget target = document as ICommandTarget;
			foreach (string context in new List<string>(uiContexts.Contexts))
			{
				// When the document handles no commands, target is null and the inner loop breaks
				// at once, so every context is set inactive. Otherwise the scan stops at the first
				// command of the context's group whose status is handled. For example, if the
				// group's first command returns NotSupported and its second returns any status
				// other than NotSupported, Unknown or ResumeNextHandler, the context becomes
				// active.
				bool handled = false;
				foreach (ICommand command in commands.Commands)
				{
					if (target == null || handled)
						break;
					if (command.Group != context)
						continue;
					CommandStatus status = target.UpdateCommand(command, null);
					handled = status != CommandStatus.NotSupported && status != CommandStatus.Unknown && status != CommandStatus.ResumeNextHandler;
				}
				// A context that a caller set through SetUIContextActive is not changed here.
				uiContexts.SetUIContextActiveByShell(context, handled);
			}
		}

		/// <summary>The documents close with the window; one that refuses keeps the window open.</summary>
		private void OnMainFormClosing(object sender, FormClosingEventArgs e)
		{
			IDocumentService documents = ServiceManager.Documents;
			// The first document that refuses to close cancels the whole close; documents closed
			// before it stay closed.
			foreach (IDocument document in new List<IDocument>(documents.Documents))
			{
				if (!documents.CloseDocument(document, SaveOptions.Prompt))
				{
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>Shows the main window and returns when it is closed; the options are saved then.</summary>
		public void Run()
		{
			// Does nothing if Initialize has already run.
			this.Initialize();
			try
			{
				Application.Run(this.mainForm);
			}
			finally
			{
				// Modules detach in the reverse of their attach order, even when the message loop
				// throws.
				for (int i = this.parameters.Modules.Count - 1; i >= 0; i--)
					this.parameters.Modules[i].Detach();
				// Options are saved only after every module has detached.
				this.options.Save();
				Tracer.Finish();
			}
		}

		/// <summary>
		/// Asks the modules for the tool windows bound to UI contexts; each shows while its context
		/// is active.
		/// </summary>
		private void CreateToolWindows(UIContextsService uiContexts)
		{
			// Each tool window gets the control of the first module that returns a Control for its
			// GUID, and later modules are not asked. A GUID that no module answers gets no window.
			foreach (Guid guid in new List<Guid>(uiContexts.ToolWindows))
			{
				foreach (IModule module in this.parameters.Modules)
				{
					Control control = module.CreateToolWindowControl(guid) as Control;
					if (control != null)
					{
						this.mainForm.AddToolWindow(guid, control);
						break;
					}
				}
			}
			// Any change to a context bound to a tool window re-applies visibility to every tool
			// window, not only the one that changed.
			uiContexts.ToolWindowVisibilityChanged += (s, e) =>
			{
				foreach (Guid guid in uiContexts.ToolWindows)
					this.mainForm.SetToolWindowVisible(guid, uiContexts.IsToolWindowVisible(guid));
			};
		}

		/// <summary>
		/// Virtual, so a subclass can hide or disable the update check.
		/// </summary>
		protected virtual void CheckUpdates_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Visible = true;
			command.Enabled = true;
		}

		private void CheckUpdates_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			// A null version is passed when the process has no entry assembly.
			UpdateHelper.CheckUpdates(Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Version : null);
		}

		private void Help_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = true;
		}

		private void Help_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			// Subclasses choose the help page by overriding DefaultHelpKeyword.
			OnlineDocumentationHelper.ShowHelp(this.DefaultHelpKeyword);
		}

		/// <summary>Opens a chosen file in the code editor.</summary>
		private void Open_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				// The chosen file always opens with the code editor factory, whatever its type.
				if (dialog.ShowDialog(this.mainForm) == DialogResult.OK)
					ServiceManager.Documents.OpenDocument(dialog.FileName, typeof(Devart.CodeEditor.CodeEditorDocumentFactory).GUID, false);
			}
		}

		/// <summary>Runs the product's licence check again; it asks for a licence when none is valid.</summary>
		private void RepairLicense_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicenseUpdate();
		}

		/// <summary>Saves the active document (a comparison saves its changed panes).</summary>
		private void Save_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			// Only documents derived from Document are saved; any other active IDocument is left
			// as it is.
			Document document = ServiceManager.Documents.ActiveDocument as Document;
			if (document != null)
			{
				document.Save();
				// After saving, the window is told that the document's state changed.
				if (document.Window != null)
					document.Window.OnDocumentStateChanged();
			}
		}

		private void Save_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			IDocument document = ServiceManager.Documents.ActiveDocument;
			// Enabled only while the active document has unsaved changes.
			command.Enabled = document != null && document.Modified;
		}

		/// <summary>Closes the active document; a modified one asks first.</summary>
		private void Close_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			IDocument document = ServiceManager.Documents.ActiveDocument;
			// Closing goes through the window, not the document service, so the window's own close
			// path runs.
			if (document != null && document.Window != null)
				document.Window.Close();
		}

		private void Close_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = ServiceManager.Documents.ActiveDocument != null;
		}

		/// <summary>Asks for the text and options and finds them in the active document.</summary>
		private void Find_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			// If the active document has no search target, the dialog is created but not shown. An
			// empty search text is also ignored.
			ITextSearchProvider target = SearchState.GetTarget(ServiceManager.Documents.ActiveDocument);
			using (FindDialog dialog = new FindDialog(this.search.What, this.search.Options))
			{
				if (target != null && dialog.ShowDialog(this.mainForm) == DialogResult.OK && dialog.What.Length > 0)
					this.ShowFound(this.search.Find(target, dialog.What, dialog.Options));
			}
		}

		private void Find_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = SearchState.GetTarget(ServiceManager.Documents.ActiveDocument) != null;
		}

		private void FindNext_Invoke(ICommand command, ref CommandStatus status, object parameter)
		{
			ITextSearchProvider target = SearchState.GetTarget(ServiceManager.Documents.ActiveDocument);
			if (target != null)
				this.ShowFound(this.search.FindNext(target));
		}

		private void FindNext_Update(ICommand command, ref CommandStatus status, object parameter)
		{
			// Stays disabled until a first search has set a text.
			command.Enabled = this.search.What != null && SearchState.GetTarget(ServiceManager.Documents.ActiveDocument) != null;
		}

		private void ShowFound(bool found)
		{
			// The message names the last search text.
			if (!found)
				ServiceManager.Messages.ShowMessage(this.mainForm, "Not found: " + this.search.What);
		}

		/// <summary>The shell's own menus (File, Edit, View, Help) and commands.</summary>
		private void SetupUI(ICommandService commands, ICommandBarService commandBars)
		{
			commandBars.AddCommandBar(CommandBarType.SubBar, StandardIDs.FileMenuBarID, "&File", StandardIDs.MenuBarID, 100, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, StandardIDs.EditMenuBarID, "&Edit", StandardIDs.MenuBarID, 200, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, StandardIDs.ViewMenuBarID, "&View", StandardIDs.MenuBarID, 300, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, StandardIDs.HelpMenuBarID, "&Help", StandardIDs.MenuBarID, 9000, true, null, null, Guid.Empty);
			// Help gets no menu item here; only Check for Updates is placed in the Help menu.
			commands.AddCommand(StandardIDs.HelpCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Help", "Help", -1, CommandBehaviour.Default);
			commands.AddCommand(StandardIDs.CheckUpdatesCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "Check for &Updates", "Check for updates", -1, CommandBehaviour.Default);
			commandBars.AddBarControl(CommandBarControlType.Button, StandardIDs.CheckUpdatesCommand, StandardIDs.ShellGroup, StandardIDs.HelpMenuBarID, 3010);
			this.RegisterCommandHandlers(StandardIDs.HelpCommand, StandardIDs.ShellGroup, this.Help_Invoke, this.Help_Update);
			this.RegisterCommandHandlers(StandardIDs.CheckUpdatesCommand, StandardIDs.ShellGroup, this.CheckUpdates_Invoke, this.CheckUpdates_Update);
			commands.AddCommand(StandardIDs.OpenCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Open...", "Open", -1, CommandBehaviour.Default);
			commands.AddCommand(StandardIDs.RepairLicenseCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Repair Licence...", "Repair licence", -1, CommandBehaviour.Default);
			// Open and Repair Licence reuse Help_Update, so they are always enabled.
			this.RegisterCommandHandlers(StandardIDs.OpenCommand, StandardIDs.ShellGroup, this.Open_Invoke, this.Help_Update);
			this.RegisterCommandHandlers(StandardIDs.RepairLicenseCommand, StandardIDs.ShellGroup, this.RepairLicense_Invoke, this.Help_Update);
			commands.AddCommand(StandardIDs.SaveCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Save", "Save", -1, CommandBehaviour.Default);
			commands.AddCommand(StandardIDs.CloseCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Close", "Close", -1, CommandBehaviour.Default);
			commandBars.AddBarControl(CommandBarControlType.Button, StandardIDs.SaveCommand, StandardIDs.ShellGroup, StandardIDs.FileMenuBarID, 900);
			commandBars.AddBarControl(CommandBarControlType.Button, StandardIDs.CloseCommand, StandardIDs.ShellGroup, StandardIDs.FileMenuBarID, 910);
			this.RegisterCommandHandlers(StandardIDs.SaveCommand, StandardIDs.ShellGroup, this.Save_Invoke, this.Save_Update);
			this.RegisterCommandHandlers(StandardIDs.CloseCommand, StandardIDs.ShellGroup, this.Close_Invoke, this.Close_Update);
			commands.AddCommand(StandardIDs.FindCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "&Find...", "Find", -1, CommandBehaviour.Default);
			commands.AddCommand(StandardIDs.FindNextCommand, StandardIDs.ShellGroup, StandardIDs.ShellGroup, "Find &Next", "Find next", -1, CommandBehaviour.Default);
			commandBars.AddBarControl(CommandBarControlType.Button, StandardIDs.FindCommand, StandardIDs.ShellGroup, StandardIDs.EditMenuBarID, 100);
			commandBars.AddBarControl(CommandBarControlType.Button, StandardIDs.FindNextCommand, StandardIDs.ShellGroup, StandardIDs.EditMenuBarID, 110);
			this.RegisterCommandHandlers(StandardIDs.FindCommand, StandardIDs.ShellGroup, this.Find_Invoke, this.Find_Update);
			this.RegisterCommandHandlers(StandardIDs.FindNextCommand, StandardIDs.ShellGroup, this.FindNext_Invoke, this.FindNext_Update);
			// The shortcuts are bound to the command objects looked up by ID and group, so each
			// shortcut runs the same handler as the matching menu item.
			this.mainForm.AddShortcut(Keys.Control | Keys.F, commands.FindCommand(StandardIDs.FindCommand, StandardIDs.ShellGroup));
			this.mainForm.AddShortcut(Keys.F3, commands.FindCommand(StandardIDs.FindNextCommand, StandardIDs.ShellGroup));
			// Added as a target only after all of its handlers are registered.
			commands.AddCommandTarget(this);
		}
	}
}
