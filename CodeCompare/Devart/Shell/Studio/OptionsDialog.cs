/*
 * The options dialog. Every registered page is created and loaded into its controls up front and
 * placed, hidden, in one panel. Selecting a tree node shows that node's page and hides the rest.
 * When the form closes, the dialog result decides whether each page applies or discards its
 * changes, before ShowDialog returns to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// The options dialog: the registered pages in a tree, the selected one beside it. Each page is
	/// loaded as the dialog opens; OK applies every page, Cancel discards them.
	/// </summary>
	public sealed class OptionsDialog : Form
	{
		private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
		private readonly Panel pagePanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
		/// <summary>
		/// Pages in registration order; ShowPage and OnFormClosed both go through this list.
		/// </summary>
		private readonly List<BaseOptionsControl> pages = new List<BaseOptionsControl>();

		internal OptionsDialog(IEnumerable<OptionService.PageInfo> registered, Type selectedPage)
		{
			this.Text = "Options";
			this.Size = new Size(720, 480);
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(8) };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			// The Fill panel is added first so that the Left tree and the Bottom button row take
			// their edges and the panel gets what is left.
			this.Controls.Add(this.pagePanel);
			this.Controls.Add(this.tree);
			this.Controls.Add(buttons);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			// Category nodes carry no page, so selecting one hides every page.
			this.tree.AfterSelect += (s, e) => this.ShowPage(e.Node.Tag as BaseOptionsControl);

			TreeNode selected = null;
			foreach (OptionService.PageInfo info in registered)
			{
				BaseOptionsControl page = info.Create();
				page.Dock = DockStyle.Fill;
				page.Visible = false;
				this.pagePanel.Controls.Add(page);
				page.LoadToControls();
				this.pages.Add(page);
				TreeNodeCollection nodes = this.tree.Nodes;
				if (info.Category != null)
				{
					// nodes[key] finds a node by its Name, and Add(key, text) sets that Name, so
					// pages with the same category share one node.
					TreeNode category = nodes[info.Category] ?? nodes.Add(info.Category, info.Category);
					nodes = category.Nodes;
				}
				TreeNode node = nodes.Add(info.Caption);
				node.Tag = page;
				// The first page of the requested type is chosen, or the first page when no type
				// is given; with no match nothing is selected and no page shows.
				if (selected == null && (page.GetType() == selectedPage || selectedPage == null))
					selected = node;
			}
			this.tree.ExpandAll();
			// Setting SelectedNode raises AfterSelect, which shows the chosen page.
			this.tree.SelectedNode = selected;
		}

		private void ShowPage(BaseOptionsControl page)
		{
			foreach (BaseOptionsControl other in this.pages)
				other.Visible = other == page;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			foreach (BaseOptionsControl page in this.pages)
			{
				// Only OK applies; Cancel and the title bar close box both discard, for every
				// page.
				if (this.DialogResult == DialogResult.OK)
					page.ApplyChanges();
				else
					page.DiscardChanges();
			}
			base.OnFormClosed(e);
		}
	}
}
