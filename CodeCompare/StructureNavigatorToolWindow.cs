/*
 * Shows the structure navigator of the active file comparison in a tool window, with a label when
 * there is nothing to show. Document activation, active view changes and document closing all lead
 * to UpdateNavigator. That method swaps the hosted control in the panel only when the resolved
 * view changes. The two toolbar buttons run actions taken from the application-wide action
 * service. On every idle pass SetupBarItems copies those actions' enabled and latched states back
 * onto the buttons. Dispose removes each subscription.
 */
using System;
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraBars;
using Devart.CodeCompare;
using Devart.FileCompare;

internal sealed partial class StructureNavigatorToolWindow : ToolWindowControl
{
	/// <summary>
	/// InitializeComponent must run first, since the style setup and UpdateNavigator use the bar
	/// controller, panel and label it creates.
	/// </summary>
	public StructureNavigatorToolWindow()
	{
		InitializeComponent();
		
		ServiceManager.VisualStyle.StyleChanged += VisualStyle_StyleChanged;
		ControlsHelper.SetupDevExpressStyle(barController, ServiceManager.VisualStyle.Style);
		Application.Idle += Application_Idle;
		ServiceManager.Windows.WindowActiveViewChanged += Windows_ActiveDocumentViewChanged;
		ServiceManager.Documents.DocumentActivated += Documents_DocumentActivated;
		ServiceManager.Documents.DocumentClosed += Documents_DocumentClosed;

		DocumentationUrl = OnlineDocumentationHelper.DifferenceExplorerHelpUrl;

		// Shows the navigator of whatever document is active when the window opens.
		UpdateNavigator(ServiceManager.Documents.ActiveDocument);
	}

	#region Help

	public override IHelpContext HelpContext { get { return null; } }

	protected override bool HandleF1Help { get { return true; } }

	#endregion

	#region Disposing

	/// <summary>
	/// Each service is fetched with TryGetService and null-checked, so unsubscribing still works
	/// when a service is no longer available.
	/// </summary>
	protected override void Dispose(bool e)
	{
		if (e)
		{
			IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyle != null)
			{
				visualStyle.StyleChanged -= VisualStyle_StyleChanged;
			}

			Application.Idle -= Application_Idle;

			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
			{
				windowService.WindowActiveViewChanged -= Windows_ActiveDocumentViewChanged;
			}
			IDocumentService docService = ServiceManager.TryGetService<IDocumentService>();
			if (docService != null)
			{
				docService.DocumentActivated -= Documents_DocumentActivated;
				docService.DocumentClosed -= Documents_DocumentClosed;
			}
		}

		base.Dispose(e);
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Idle fires often, so button states follow the actions without any other notification.
	/// </summary>
	private void Application_Idle(object sender, EventArgs e)
	{
		SetupBarItems();
	}

	#region Bar item click handlers

	/// <summary>
	/// Uses the application-wide provider, not a document's; nothing happens when the action is not
	/// registered.
	/// </summary>
	private void hideIdenticalMembersBarItem_Click(object sender, ItemClickEventArgs e)
	{
		IActionService actionService = ((IocContainer)ServiceManager.GetService<IocServiceProvider>()).Resolve<IActionService>();
		if (actionService.HasAction(typeof (SNHideIdenticalMembersAction)))
		{
			SNHideIdenticalMembersAction hideIdenticalMembersAction = (SNHideIdenticalMembersAction) actionService.GetAction(typeof (SNHideIdenticalMembersAction));
			hideIdenticalMembersAction.Execute();
		}
	}

	private void sortByTypeAndAlphabeticalBarItem_Click(object sender, ItemClickEventArgs e)
	{
		IActionService actionService = ((IocContainer)ServiceManager.GetService<IocServiceProvider>()).Resolve<IActionService>();
		if (actionService.HasAction(typeof(SNSortByTypeAndAlphabeticalAction)))
		{
			SNSortByTypeAndAlphabeticalAction sortByTypeAndAlphabeticalAction = (SNSortByTypeAndAlphabeticalAction)actionService.GetAction(typeof(SNSortByTypeAndAlphabeticalAction));
			sortByTypeAndAlphabeticalAction.Execute();
		}
	}

	#endregion

	#region Tool bar updating

	/// <summary>
	/// Both actions must be registered to read their states; if either is missing, both buttons are
	/// disabled and their pressed state is left as it was.
	/// </summary>
	private void SetupBarItems()
	{
		IActionService actionService = ((IocContainer)ServiceManager.GetService<IocServiceProvider>()).Resolve<IActionService>();
		if (actionService.HasAction(typeof(SNHideIdenticalMembersAction)) && actionService.HasAction(typeof(SNSortByTypeAndAlphabeticalAction)))
		{
			SNHideIdenticalMembersAction hideIdenticalMembersAction = actionService.GetAction<SNHideIdenticalMembersAction>();
			SNSortByTypeAndAlphabeticalAction sortByTypeAndAlphabeticalAction = actionService.GetAction<SNSortByTypeAndAlphabeticalAction>();

			hideIdenticalMembersBarItem.Enabled = hideIdenticalMembersAction.Enabled;
			hideIdenticalMembersBarItem.Down = hideIdenticalMembersAction.Latched;

			sortByTypeAndAlphabeticalBarItem.Enabled = sortByTypeAndAlphabeticalAction.Enabled;
			sortByTypeAndAlphabeticalBarItem.Down = sortByTypeAndAlphabeticalAction.Latched;
		}
		else
		{
			hideIdenticalMembersBarItem.Enabled = false;
			sortByTypeAndAlphabeticalBarItem.Enabled = false;
		}
	}

	#endregion

	private void VisualStyle_StyleChanged(object sender, EventArgs e)
	{
		ControlsHelper.SetupDevExpressStyle(barController, ServiceManager.VisualStyle.Style);
	}

	#endregion

	#region PrivateMethods

	private IDocument navigatorViewDocument;
	private Control currentView;

	/// <summary>
	/// The document is remembered as passed, before any switch to its parent, so repeated calls for
	/// the same document return early. Only a FileCompareDocument that can resolve
	/// IStructureNavigateProvider yields a view; any other document, including null, gives no view
	/// and shows the empty label.
	/// </summary>
	private void UpdateNavigator(IDocument doc)
	{
		if (navigatorViewDocument != doc)
		{
			this.navigatorViewDocument = doc;

			Control newView = null;

			// A dependent document uses its parent's navigator.
			if (doc is IDependedDocument && ((IDependedDocument)doc).ParentDocument != null)
				doc = ((IDependedDocument)doc).ParentDocument;

			FileCompareDocument compDoc = doc as FileCompareDocument;
			if (compDoc != null && ((IocContainer)compDoc.GetServiceProvider()).CanResolve(typeof(IStructureNavigateProvider)))
			{
				IStructureNavigateProvider navigateProvider = ((IocContainer)compDoc.GetServiceProvider()).Resolve<IStructureNavigateProvider>();
				newView = navigateProvider.GetStructureNavigator().Control;
			}

			// The panel changes only when the resolved control differs, so two documents sharing
			// one navigator cause no re-add.
			if (newView != currentView)
			{
				if (currentView != null)
				{
					panel.Controls.Remove(currentView);
				}

				currentView = newView;

				if (currentView != null)
				{
					currentView.Dock = DockStyle.Fill;
					panel.Controls.Add(currentView);
					// Docked last, so it fills what the toolbar leaves.
					currentView.BringToFront();
				}
				EmptyLabel.Visible = currentView == null;

				// Button states are refreshed at once instead of waiting for the next idle pass.
				SetupBarItems();
			}
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// Assumes value is never null, since its Document is read without a check.
	/// </summary>
	private void Windows_ActiveDocumentViewChanged(IDocumentWindow value, IDocumentView previous, IDocumentView current)
	{
		UpdateNavigator(value.Document);
	}

	private void Documents_DocumentActivated(IDocument value)
	{
		UpdateNavigator(value);
	}

	/// <summary>
	/// Clears the window only when the closed document is the one being shown;
	/// UpdateNavigator(null) removes the view and shows the empty label.
	/// </summary>
	private void Documents_DocumentClosed(IDocument value)
	{
		if (this.navigatorViewDocument == value)
		{
			UpdateNavigator(null);
		}
	}

	#endregion
}
