using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.CodeCompare.Studio;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;

partial class StructureNavigatorToolWindow
{
	protected Label EmptyLabel;
	private Panel panel;
	private IContainer components;
	private BarManager barManager;
	private BarDockControl barDockControlTop;
	private BarDockControl barDockControlBottom;
	private BarDockControl barDockControlLeft;
	private BarDockControl barDockControlRight;
	private Bar toolBar;
	private BarButtonItem hideIdenticalMembersBarItem;
	private BarButtonItem sortByTypeAndAlphabeticalBarItem;
	private BarAndDockingController barController;

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.panel = new Panel();
		this.EmptyLabel = new Label();
		this.barManager = new BarManager(this.components);
		this.toolBar = new Bar();
		this.barDockControlTop = new BarDockControl();
		this.barDockControlBottom = new BarDockControl();
		this.barDockControlLeft = new BarDockControl();
		this.barDockControlRight = new BarDockControl();
		this.hideIdenticalMembersBarItem = new BarButtonItem();
		this.sortByTypeAndAlphabeticalBarItem = new BarButtonItem();
		this.barController = new BarAndDockingController(this.components);
		((ISupportInitialize)this.barManager).BeginInit();
		((ISupportInitialize)this.barController).BeginInit();
		this.panel.SuspendLayout();
		// 
		// barManager
		// 
		this.barManager.AllowCustomization = false;
		this.barManager.AllowShowToolbarsPopup = false;
		this.barManager.AllowQuickCustomization = false;
		this.barManager.Bars.AddRange(new Bar[] { this.toolBar });
		this.barManager.Controller = this.barController;
		this.barManager.DockControls.Add(this.barDockControlTop);
		this.barManager.DockControls.Add(this.barDockControlBottom);
		this.barManager.DockControls.Add(this.barDockControlLeft);
		this.barManager.DockControls.Add(this.barDockControlRight);
		this.barManager.Form = this;
		this.barManager.Items.AddRange(new BarItem[] { this.hideIdenticalMembersBarItem, this.sortByTypeAndAlphabeticalBarItem });
		this.barManager.MaxItemId = 1;
		this.barManager.MenuAnimationType = AnimationType.System;
		this.barManager.Images = ServiceManager.Images.ImageList;
		// 
		// toolBar
		// 
		this.toolBar.BarName = "Tools";
		this.toolBar.CanDockStyle = BarCanDockStyle.Top;
		this.toolBar.DockCol = 0;
		this.toolBar.DockRow = 0;
		this.toolBar.DockStyle = BarDockStyle.Top;
		this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
			new LinkPersistInfo(this.hideIdenticalMembersBarItem),
			new LinkPersistInfo(this.sortByTypeAndAlphabeticalBarItem)});
		this.toolBar.OptionsBar.AllowQuickCustomization = false;
		this.toolBar.OptionsBar.DisableClose = true;
		this.toolBar.OptionsBar.DisableCustomization = true;
		this.toolBar.OptionsBar.DrawDragBorder = false;
		this.toolBar.OptionsBar.UseWholeRow = true;
		this.toolBar.Visible = true;
		// 
		// hideIdenticalMembersBarItem
		// 
		this.hideIdenticalMembersBarItem.Id = 0;
		this.hideIdenticalMembersBarItem.Name = "hideIdenticalMembersBarItem";
		this.hideIdenticalMembersBarItem.ItemClick += new ItemClickEventHandler(this.hideIdenticalMembersBarItem_Click);
		this.hideIdenticalMembersBarItem.ButtonStyle = BarButtonStyle.Check;
		this.hideIdenticalMembersBarItem.Caption = CodeCompareSR.SNHideIdenticalMembersCmdText;
		this.hideIdenticalMembersBarItem.Hint = CodeCompareSR.SNHideIdenticalMembersCmdToolTip;
		this.hideIdenticalMembersBarItem.ImageIndex = ServiceManager.Images.GetImageIndex(10015);
		// 
		// sortByTypeAndAlphabeticalBarItem
		// 
		this.sortByTypeAndAlphabeticalBarItem.Id = 1;
		this.sortByTypeAndAlphabeticalBarItem.Name = "sortByTypeAndAlphabeticalBarItem";
		this.sortByTypeAndAlphabeticalBarItem.ItemClick += new ItemClickEventHandler(this.sortByTypeAndAlphabeticalBarItem_Click);
		this.sortByTypeAndAlphabeticalBarItem.ButtonStyle = BarButtonStyle.Check;
		this.sortByTypeAndAlphabeticalBarItem.Caption = CodeCompareSR.SNSortByTypeAndAlphabeticalCmdText;
		this.sortByTypeAndAlphabeticalBarItem.Hint = CodeCompareSR.SNSortByTypeAndAlphabeticalCmdToolTip;
		this.sortByTypeAndAlphabeticalBarItem.ImageIndex = ServiceManager.Images.GetImageIndex(10016);
		// 
		// barController
		// 
		this.barController.PropertiesBar.AllowLinkLighting = false;
		this.barController.PropertiesBar.ScaleIcons = false;
		this.barController.PaintStyleName = ControlsHelper.GetDevExpressStyle(ServiceManager.VisualStyle.Style);
		this.barController.LookAndFeel.UseDefaultLookAndFeel = false;
		this.barController.LookAndFeel.Style = LookAndFeelStyle.Style3D;
		// 
		// EmptyLabel
		// 
		this.EmptyLabel.TextAlign = ContentAlignment.TopCenter;
		this.EmptyLabel.Location = new Point(0, 32);
		this.EmptyLabel.Size = new Size(this.Width, this.Height - 32);
		this.EmptyLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.EmptyLabel.AutoSize = false;
		this.EmptyLabel.Text = CodeCompareSR.EmptyStructureNavigatorToolWindow;
		// 
		// panel
		// 
		this.panel.Dock = DockStyle.Fill;
		this.panel.Controls.Add(this.EmptyLabel);
		this.panel.Controls.Add(this.barDockControlLeft);
		this.panel.Controls.Add(this.barDockControlRight);
		this.panel.Controls.Add(this.barDockControlBottom);
		this.panel.Controls.Add(this.barDockControlTop);
		// 
		// StructureNavigatorToolWindow
		// 
		this.Controls.Add(this.panel);
		((ISupportInitialize)this.barManager).EndInit();
		((ISupportInitialize)this.barController).EndInit();
		this.panel.ResumeLayout(false);
	}
}
