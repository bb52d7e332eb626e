using System;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// The comparison module of the standalone app: it registers the global services the
	/// comparison documents resolve (licence checker and product info among them) and sets up the
	/// comparison commands, bars and UI contexts.
	/// </summary>
	[Guid("5D2C5C0B-4B0E-4D43-9A36-2E1E0E4D7A11")]
	internal sealed class CodeCompareModule : CommandTargetHelper, IModule
	{
		/// <summary>
		/// Called by the shell as the module is attached: registers the global services.
		/// </summary>
		public void Attach()
		{
			IocServiceProvider services = GlobalServices.ServiceProvider;
			GlobalServices.ProductInfo = new CodeCompareProductInfo();
			services.Add(typeof(ILicenseChecker), CodeCompareUtils.GetTrialCheckerType());
			services.Add(typeof(LicenseActivationService), new LicenseActivationService());
			LicenseForm.Activate = key => services.Resolve<LicenseActivationService>().ActivateLicense(key);
			services.Add(typeof(IActionService), typeof(ActionService));
			services.Add(typeof(IMessageService), typeof(MessageService));
			services.Add(typeof(IOperationFailedProvider), typeof(OperationFailedProvider));
			services.Add(typeof(ColorProvider), typeof(StudioColorProvider));
			services.Add(typeof(MemoryTrackService), typeof(StudioMemoryTrackService));
			ServiceManager.Documents.RegisterDocumentFactory(typeof(FileCompareDocumentFactory).GUID, new FileCompareDocumentFactory());
			ServiceManager.Documents.RegisterDocumentFactory(typeof(TextCompareDocumentFactory).GUID, new TextCompareDocumentFactory());
			StudioFolderCompareService folderCompareService = new StudioFolderCompareService();
			services.Add(typeof(IFolderCompareService), folderCompareService);
			ServiceManager.AddService(typeof(IFolderCompareService), folderCompareService);
			FileValidator.SetServiceProvider(services);
			services.Add(typeof(IUIContextTracker), typeof(MergeContextTracker));
			// Built now, so it follows document activation from the first comparison on.
			services.Resolve<IUIContextTracker>();
			services.Resolve<IActionService>().RegisterAction(typeof(CloseCurrentTabAction), new CloseCurrentTabAction(services));
			services.Resolve<IActionService>().RegisterAction<SNHideIdenticalMembersAction>();
			services.Resolve<IActionService>().RegisterAction<SNSortByTypeAndAlphabeticalAction>();
			IOptionService options = ServiceManager.Options;
			options.RegisterOptionsPage(null, CodeCompareSR.Options, () => new OptionsPageGeneral());
			options.RegisterOptionsPage(null, CodeCompareSR.ColorsOptions, () => new OptionsPageColors());
			options.RegisterOptionsPage(null, CodeCompareSR.FileOptions, () => new OptionsPageFile());
			options.RegisterOptionsPage(CodeCompareSR.FolderOptions, CodeCompareSR.FolderComparison, () => new OptionsPageFolderComparison());
			options.RegisterOptionsPage(CodeCompareSR.FolderOptions, CodeCompareSR.FolderFilter, () => new OptionsPageFolderFilter());
			options.RegisterOptionsPage(CodeCompareSR.FolderOptions, CodeCompareSR.FolderMisc, () => new OptionsPageFolderMisc());
		}

		/// <summary>
		/// Adds the comparison commands, bars and UI contexts.
		/// </summary>
		public void SetupUI()
		{
			CodeCompareUI.SetupUI();
			this.RegisterCommandHandlers(CodeCompareIDs.GoProCmd, CommandGroups.GetTextCompareGroup(), this.OnGoPro, this.OnAlwaysEnabled);
			this.RegisterCommandHandlers(CodeCompareIDs.NewFileCompareCmd, CommandGroups.GetTextCompareGroup(), this.OnNewFileCompare, this.OnAlwaysEnabled);
			this.RegisterCommandHandlers(CodeCompareIDs.NewFolderCompareCmd, CommandGroups.GetTextCompareGroup(), this.OnNewFolderCompare, this.OnAlwaysEnabled);
			this.RegisterCommandHandlers(CodeCompareIDs.CreateFromExistingCmd, CommandGroups.GetTextCompareGroup(), this.OnCreateFromExisting, this.OnCreateFromExistingUpdate);
			this.RegisterCommandHandlers(CodeCompareIDs.ViewStructureNavigatorCmd, CommandGroups.GetTextCompareGroup(), this.OnViewStructureNavigator, this.OnViewStructureNavigatorUpdate);
			this.RegisterCommandHandlers(CodeCompareIDs.CloseCurrentTabCmd, CommandGroups.GetTextCompareGroup(), this.OnCloseCurrentTab, this.OnCloseCurrentTabUpdate);
			// The action closes the tab by Esc (the ClosingByEsc option).
			((Devart.Shell.Studio.StudioMainForm)ServiceManager.GetService<IMainForm>()).AddShortcut(System.Windows.Forms.Keys.Escape, ServiceManager.Commands.FindCommand(CodeCompareIDs.CloseCurrentTabCmd, CommandGroups.GetTextCompareGroup()));
		}

		/// <summary>Shows the structure navigator; it is there while a file comparison is active.</summary>
		private void OnViewStructureNavigator(ICommand command, ref CommandStatus status, object parameter)
		{
			Devart.Shell.Studio.StudioMainForm mainForm = ServiceManager.TryGetService<IMainForm>() as Devart.Shell.Studio.StudioMainForm;
			if (mainForm != null)
				mainForm.SetToolWindowVisible(StudioGuids.StudioModuleGuid, true);
		}

		private void OnViewStructureNavigatorUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = ServiceManager.UIContexts.IsUIContextActive(CommandGroups.GetActivationGroup());
		}

		private static IAction CloseCurrentTab
		{
			get { return GlobalServices.ServiceProvider.Resolve<IActionService>().GetAction<CloseCurrentTabAction>(); }
		}

		private void OnCloseCurrentTab(ICommand command, ref CommandStatus status, object parameter)
		{
			CloseCurrentTab.Execute();
		}

		private void OnCloseCurrentTabUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = CloseCurrentTab.Enabled;
		}

		/// <summary>A new file comparison opens with two empty panes.</summary>
		private void OnNewFileCompare(ICommand command, ref CommandStatus status, object parameter)
		{
			new Devart.Shell.Studio.StudioCreateFileCompareAction().Execute();
			status = CommandStatus.Done;
		}

		/// <summary>A new folder comparison opens with no folders; they are chosen in it.</summary>
		private void OnNewFolderCompare(ICommand command, ref CommandStatus status, object parameter)
		{
			ServiceManager.GetService<IFolderCompareService>().Compare(null, string.Empty, string.Empty, string.Empty, string.Empty);
			status = CommandStatus.Done;
		}

		/// <summary>Compares the active document with a new empty text of the same language.</summary>
		private void OnCreateFromExisting(ICommand command, ref CommandStatus status, object parameter)
		{
			new StudioCreateFromExistingAction().Execute();
			status = CommandStatus.Done;
		}

		private void OnCreateFromExistingUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = new StudioCreateFromExistingAction().Enabled;
		}

		/// <summary>Going pro means entering a licence key.</summary>
		private void OnGoPro(ICommand command, ref CommandStatus status, object parameter)
		{
			LicenseForm.Show(GlobalServices.ProductInfo);
		}

		private void OnAlwaysEnabled(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Enabled = true;
		}

		public void Detach()
		{
		}

		public IToolWindowControl CreateToolWindowControl(Guid persistenceSlot)
		{
			// The structure navigator is the module's tool window; it shows with a file comparison.
			if (persistenceSlot == StudioGuids.StudioModuleGuid)
				return new StructureNavigatorToolWindow();
			return null;
		}

		public object GetService(Type serviceType)
		{
			return GlobalServices.ServiceProvider.GetService(serviceType);
		}

		public object GetService(Guid serviceGuid)
		{
			return null;
		}
	}
}
