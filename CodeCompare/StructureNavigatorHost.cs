/*
 * Document view that builds a FileCompareControl from the compare arguments queued for its
 * document moniker, fills itself with it and exposes its structure navigator as an
 * IStructureNavigateProvider service. It also swaps the control's BrowseAction for
 * StudioBrowseAction, keeps the studio document's name in step with the control's and reports
 * modification through the control.
 */
using System;
using System.Windows.Forms;

using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;

/// <summary>Document view that hosts a file compare control and provides its structure navigator.</summary>
internal sealed class StructureNavigatorHost : IocDocumentView, IStructureNavigateProvider
{
	// fields
	private FileCompareControl compareControl;

	// constructors
	public StructureNavigatorHost(IocServiceProvider serviceProvider)
		: base(serviceProvider)
	{
		// Each moniker's arguments are taken once, because the map entry is removed right after
		// reading.
		string moniker = GetServiceProvider().Resolve<IDocument>().Moniker;
		ComparedArgs comparedArgs = ComparedArgsMap.Instance[moniker];
		ComparedArgsMap.Instance.Remove(moniker);

		compareControl = new FileCompareControl(serviceProvider, comparedArgs, new BrowseControl.Parameters(true));
		compareControl.Dock = DockStyle.Fill;
		compareControl.DocumentNameChanged += compareControl_DocumentNameChanged;
		Controls.Add(compareControl);

		// Needs compareControl built, since both services and the action swap use it.
		RegisterServices();

		EventHandler handler = StructureNavigatorCreated;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}
	}

	// events
	public event EventHandler StructureNavigatorCreated;
	public event EventHandler StructureNavigatorClosed;

	// properties
	internal override bool Modified
	{
		get { return compareControl.IsModified; }
	}

	// methods
	internal override string GetDocumentTypeName()
	{
		if (compareControl != null)
		{
			return compareControl.DocumentName;
		}
		return string.Empty;
	}

	public IStructureNavigator GetStructureNavigator()
	{
		if (compareControl != null)
		{
			return compareControl.StructureNavigator;
		}
		return null;
	}

	protected override void Dispose(bool disposing)
	{
		// Closed is raised on every Dispose call, before the control is released.
		EventHandler handler = StructureNavigatorClosed;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}

		if (disposing)
		{
			compareControl.DocumentNameChanged -= compareControl_DocumentNameChanged;
			compareControl.Dispose();
		}
		base.Dispose(disposing);
	}

	private void RegisterServices()
	{
		GetServiceProvider().AddService(typeof(IStructureNavigateProvider), this);
		GetServiceProvider().AddService(typeof(StudioFileCompareOptionsSynchronizer), new StudioFileCompareOptionsSynchronizer(compareControl));

		// The swap is skipped when the action service already has StudioBrowseAction.
		if (!compareControl.ActionService.HasAction<StudioBrowseAction>())
		{
			compareControl.ActionService.UnregisterAction(typeof(BrowseAction));
			compareControl.ActionService.RegisterAction(typeof(BrowseAction), typeof(StudioBrowseAction));
		}
	}

	private void compareControl_DocumentNameChanged(object sender, EventArgs e)
	{
		// Copies the control's document name to the studio document's Name.
		GetServiceProvider().Resolve<IDocument>().Name = GetDocumentTypeName();
	}
}
