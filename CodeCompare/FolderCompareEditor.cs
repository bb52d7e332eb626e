/*
 * Hosts a folder comparison as a compare document and wires its commands. The constructor passes
 * the view command group to CompareDocumentBase, and ShortcutContext reports that same group. The
 * overridden hooks then give the document its own action service, fill it with the folder actions
 * and map those action types to command names and groups. CreateView builds the view on the
 * document's own service provider. That same container supplies the FolderCompareControl whose
 * folders GetSourceFolder and GetTargetFolder read, and the actions find their control there too.
 */
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.FolderCompare;
using Devart.FileCompare;
using Devart.Common.IoC;
using Devart.CodeCompare.Studio;

#region FolderCompareEditor class

/// <summary>
/// Represent folder compare document.
/// </summary>
sealed class FolderCompareEditor : CompareDocumentBase
{
	#region CompareDocument interface

	/// <summary>
	/// Returns image id for nodes representing compare document.
	/// </summary>
	public override int ImageId
	{
		// A fixed id, so every folder compare document's node gets the same image.
		get { return 10013; }
	}

	#endregion

	#region Constructors
	/// <summary>
	/// Create new folder compare document. Operations with folder files available via corresponding actions.
	/// </summary>
	public FolderCompareEditor(string name,IHierarchy parentHierarchy,INode parentNode, string moniker) :
		base(name,parentHierarchy,parentNode,moniker,CommandGroups.GetViewGroup())
	{
		ServiceManager.GetService(typeof(Devart.Shell.Compare.IFolderCompareService));
	}
	#endregion

	/// <summary>
	/// Resolves the control from the document's container on each call rather than caching it; the
	/// cast assumes the service provider is an IocContainer and throws InvalidCastException
	/// otherwise.
	/// </summary>
	public string GetSourceFolder()
	{
		FolderCompareControl control = ((IocContainer)GetServiceProvider()).Resolve<FolderCompareControl>();
		return control.SourceFolder;
	}

	/// <summary>
	/// Same lookup as GetSourceFolder, reading the other side of the comparison.
	/// </summary>
	public string GetTargetFolder()
	{
		FolderCompareControl control = ((IocContainer)GetServiceProvider()).Resolve<FolderCompareControl>();
		return control.TargetFolder;
	}

	/// <summary>
	/// Returns the same group the constructor passes to the base, so shortcuts and the view's
	/// commands share one context.
	/// </summary>
	public override string ShortcutContext
	{
		get { return CommandGroups.GetViewGroup(); }
	}

	/// <summary>
	/// Puts the folder compare filter first and selects it; for a list [A, B] the result is
	/// [filter, A, B] with itemIndex 0, and entries already present move down by one.
	/// </summary>
	public override void GetFormatList(System.Collections.IList filterList, ref int itemIndex)
	{
		filterList.Insert(0, CodeCompareSR.FolderCompareFileFilter);
		itemIndex = 0;
	}

	#region CompareDocument interface
	
	/// <summary>
	/// Get help from internet.
	/// </summary>
	protected override string GetHelpTopic()
	{
		return OnlineDocumentationHelper.FolderCompareHelpUrl;
	}

	/// <summary>
	/// Create instance of folder compare document view corresponded to current document.
	/// </summary>
	/// <returns>New instance of folder compare document view.</returns>
	protected override IocDocumentView CreateView()
	{
		// The view gets this document's provider, so it resolves the same IDocument and
		// FolderCompareControl as the document's own members.
		return new FolderCompareDocumentView(GetServiceProvider());
	}

	// The folder actions live in this document's own action service, where they find its
	// FolderCompareControl; the tree and the commands below fetch them from there.
	protected override void RegisterServices()
	{
		base.RegisterServices();
		GetServiceProvider().AddService(typeof(IActionService), new ActionService(GetServiceProvider()));
	}

	/// <summary>
	/// Registers 36 action types into the service added in RegisterServices. CompareAction,
	/// BrowseAction and ShowOptionsAction are registered here but get no command entry in
	/// ConfigureActionRegistry.
	/// </summary>
	protected override void RegisterActions(IActionService app)
	{
		app.RegisterAction<Devart.FolderCompare.CompareAction>();
		app.RegisterAction<Devart.FolderCompare.CopyToLeftAction>();
		app.RegisterAction<Devart.FolderCompare.CopyToRightAction>();
		app.RegisterAction<Devart.FolderCompare.MergeAllToLeftAction>();
		app.RegisterAction<Devart.FolderCompare.MergeAllToRightAction>();
		app.RegisterAction<Devart.FolderCompare.CopyToFolderAction>();
		app.RegisterAction<Devart.FolderCompare.DeleteAction>();
		app.RegisterAction<Devart.FolderCompare.CreateFolderAction>();
		app.RegisterAction<Devart.FolderCompare.RenameAction>();
		app.RegisterAction<Devart.FolderCompare.SwapAction>();
		app.RegisterAction<Devart.FolderCompare.ExpandAllAction>();
		app.RegisterAction<Devart.FolderCompare.CollapseAllAction>();
		app.RegisterAction<Devart.FolderCompare.RefreshAction>();
		app.RegisterAction<Devart.FolderCompare.RefreshSelectedAction>();
		app.RegisterAction<Devart.FolderCompare.BrowseAction>();
		app.RegisterAction<Devart.FolderCompare.OpenFirstFolderAction>();
		app.RegisterAction<Devart.FolderCompare.OpenSecondFolderAction>();
		app.RegisterAction<Devart.FolderCompare.ActivateFirstAction>();
		app.RegisterAction<Devart.FolderCompare.ActivateSecondAction>();
		app.RegisterAction<Devart.FolderCompare.ActivateFirstPathAction>();
		app.RegisterAction<Devart.FolderCompare.ActivateSecondPathAction>();
		app.RegisterAction<Devart.FolderCompare.NavigateToNextAction>();
		app.RegisterAction<Devart.FolderCompare.NavigateToPreviousAction>();
		app.RegisterAction<Devart.FolderCompare.SelectAllAction>();
		app.RegisterAction<Devart.FolderCompare.SelectAddedAction>();
		app.RegisterAction<Devart.FolderCompare.SelectRemovedAction>();
		app.RegisterAction<Devart.FolderCompare.SelectModifiedAction>();
		app.RegisterAction<Devart.FolderCompare.InvertSelectionAction>();
		app.RegisterAction<Devart.FolderCompare.ShowSizeColumnAction>();
		app.RegisterAction<Devart.FolderCompare.ShowDateColumnAction>();
		app.RegisterAction<Devart.FolderCompare.ShowNameColumnAction>();
		app.RegisterAction<Devart.FolderCompare.HideIdenticalFilesAction>();
		app.RegisterAction<Devart.FolderCompare.HideEmptyFoldersAction>();
		app.RegisterAction<Devart.FolderCompare.ShowOptionsAction>();
		app.RegisterAction<Devart.FolderCompare.CopyPathAction>();
		app.RegisterAction<Devart.FolderCompare.OpenInExplorerAction>();
	}

	/// <summary>
	/// Register corresponding commands for the folder compare document.
	/// </summary>
	/// <param name="registry"></param>
	protected override void ConfigureActionRegistry(ActionRegistry registry)
	{
		// Binds action types to command names; most go to the layout group.
		registry.RegisterAction(typeof(CopyToLeftAction), Res.Command.Names.CopyToLeft, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(CopyToRightAction), Res.Command.Names.CopyToRight, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(MergeAllToLeftAction), Res.Command.Names.MergeAllToLeft, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(MergeAllToRightAction), Res.Command.Names.MergeAllToRight, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(SelectAddedAction), Res.Command.Names.SelectAdded, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(SelectRemovedAction), Res.Command.Names.SelectRemoved, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(SelectModifiedAction), Res.Command.Names.SelectModified, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(InvertSelectionAction), Res.Command.Names.InvertSelection, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(SwapAction), Res.Command.Names.Swap, CommandGroups.GetTextCompareGroup());
		registry.RegisterAction(typeof(CopyPathAction), Res.Command.Names.CopyPath, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(DeleteAction), Res.Command.Names.Delete, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(OpenInExplorerAction), Res.Command.Names.OpenInExplorer, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(SelectAllAction), Res.Command.Names.SelectAll, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(RefreshSelectedAction), Res.Command.Names.RefreshSelected, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(RefreshAction), Res.Command.Names.Refresh, CommandGroups.GetTextCompareGroup());
		registry.RegisterAction(typeof(RenameAction), Res.Command.Names.Rename, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(CreateFolderAction),Res.Command.Names.CreateSubFolder, CommandGroups.GetLayoutGroup()); 
		registry.RegisterAction(typeof(Devart.FolderCompare.ActivateFirstAction), Res.Command.Names.ActivateFirstAction, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(Devart.FolderCompare.ActivateSecondAction), Res.Command.Names.ActivateSecondAction, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(Devart.FolderCompare.ActivateFirstPathAction), Res.Command.Names.ActivateFirstPathAction, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(Devart.FolderCompare.ActivateSecondPathAction), Res.Command.Names.ActivateSecondPathAction, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(ExpandAllAction), Res.Command.Names.ExpandAll, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(CollapseAllAction), Res.Command.Names.CollapseAll, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(Devart.FolderCompare.NavigateToNextAction), Res.Command.Names.NextNode, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(Devart.FolderCompare.NavigateToPreviousAction), Res.Command.Names.PrevNode, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(HideIdenticalFilesAction), Res.Command.Names.HideIdenticalFiles, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(HideEmptyFoldersAction), Res.Command.Names.HideEmptyFolders, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(ShowDateColumnAction), Res.Command.Names.ShowDateColumn, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(ShowSizeColumnAction), Res.Command.Names.ShowSizeColumn, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(CopyToFolderAction), Res.Command.Names.CopyToFolder, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(ShowNameColumnAction), Res.Command.Names.ShowNameColumn, CommandGroups.GetLayoutGroup());
		// These three entries bind plain IAction to global commands with DisableCommand as
		// handler, so while this registry applies the previous and next folder difference commands
		// and the global refresh report supported but disabled.
		registry.RegisterActionWithHandler(typeof(IAction), Devart.CodeCompare.Res.Command.PreviousFolderDifference, Res.Command.Names.GlobalShortcut, DisableCommand);
		registry.RegisterActionWithHandler(typeof(IAction), Devart.CodeCompare.Res.Command.NextFolderDifference, Res.Command.Names.GlobalShortcut, DisableCommand);
		registry.RegisterActionWithHandler(typeof(IAction), Devart.CodeCompare.Res.Command.Refresh, Res.Command.Names.GlobalShortcut, DisableCommand);
		registry.RegisterAction(typeof(OpenFirstFolderAction), Res.Command.Names.OpenFirstFolder, CommandGroups.GetLayoutGroup());
		registry.RegisterAction(typeof(OpenSecondFolderAction), Res.Command.Names.OpenSecondFolder, CommandGroups.GetLayoutGroup());
	}

	/// <summary>
	/// Command handler that leaves the command visible as supported and turns it off; param is not
	/// used.
	/// </summary>
	private void DisableCommand(ICommand sender, ref CommandStatus status, object param)
	{
		sender.Enabled = false;
		status = CommandStatus.Supported;
	}

	#endregion
}

#endregion
