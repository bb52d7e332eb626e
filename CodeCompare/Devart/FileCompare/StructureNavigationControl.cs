/*
 * Shows either a tree of navigation items or, when there is nothing to list, a link label that
 * opens online help, and re-raises the tree's node actions through its own RaiseNodeAction event.
 * The constructor builds both child controls, subscribes to the color provider and starts in the
 * link-label state by calling UpdateTree with null. Colors come from a ColorProvider only when the
 * service provider can resolve one, and they are reapplied on each Changed event. Dispose
 * unsubscribes from the provider and from the tree before disposing the tree.
 */
using Devart.Common;
using Devart.Shell.Compare;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.FileCompare.Resources;
using Devart.Shell.Compare.TreeViewEx;

namespace Devart.FileCompare
{
	public class StructureNavigationControl : Control
	{
		/// <summary>
		/// Asked for a ColorProvider on every subscribe, unsubscribe and color update rather than
		/// caching one.
		/// </summary>
		private readonly IocServiceProvider serviceProvider;
		private SNTreeListView snTreeListView;
		private readonly LinkLabel linkLabel;
		/// <summary>
		/// Makes Dispose run its body once, so a second call neither unsubscribes again nor
		/// disposes the tree twice.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Backing delegate for RaiseNodeAction; it is null while no handler is attached.
		/// </summary>
		private SNTreeListView.RaiseNodeActionHandler nodeActionHandler;
		public event SNTreeListView.RaiseNodeActionHandler RaiseNodeAction
		{
			// Lock-free add: the handler is combined with a snapshot, and the result is published
			// only if the field still holds that snapshot; otherwise CompareExchange returns the
			// newer value and the loop retries with it.
			add
			{
				SNTreeListView.RaiseNodeActionHandler raiseNodeActionHandler;
				SNTreeListView.RaiseNodeActionHandler nodeActionHandler2 = nodeActionHandler;
				do
				{
					raiseNodeActionHandler = nodeActionHandler2;
					SNTreeListView.RaiseNodeActionHandler value2 = (SNTreeListView.RaiseNodeActionHandler)Delegate.Combine(raiseNodeActionHandler, value);
					nodeActionHandler2 = Interlocked.CompareExchange(ref nodeActionHandler, value2, raiseNodeActionHandler);
				}
				while (nodeActionHandler2 != raiseNodeActionHandler);
			}
			// Uses the same compare-and-retry loop as add, but with Delegate.Remove; removing a
			// handler that was never added leaves the list as it was.
			remove
			{
				SNTreeListView.RaiseNodeActionHandler raiseNodeActionHandler;
				SNTreeListView.RaiseNodeActionHandler nodeActionHandler2 = nodeActionHandler;
				do
				{
					raiseNodeActionHandler = nodeActionHandler2;
					SNTreeListView.RaiseNodeActionHandler value2 = (SNTreeListView.RaiseNodeActionHandler)Delegate.Remove(raiseNodeActionHandler, value);
					nodeActionHandler2 = Interlocked.CompareExchange(ref nodeActionHandler, value2, raiseNodeActionHandler);
				}
				while (nodeActionHandler2 != raiseNodeActionHandler);
			}
		}

		public StructureNavigationControl(IocServiceProvider serviceProvider)
		{
			BackColor = Color.White;

			this.serviceProvider = serviceProvider;
			// Commas are stripped from the supported-types text before it is placed in the
			// message.
			string text2 = Strings.FoundSupportedFileTypesText.Replace(",", "");
			string text = Strings.ClickHereToDowloadPortableLibrariesText;
			// The message gets the comma-less types text as {0}, a line break as {1} and the
			// download text as {2}.
			linkLabel = new LinkLabel
			{
				Dock = DockStyle.None,
				TextAlign = ContentAlignment.TopCenter,
				Text = String.Format(Strings.NoStructureNavigationText, text2, Environment.NewLine, text),
			};
			// The link covers only the download text; a format string without it gets no link.
			int linkStart = linkLabel.Text.LastIndexOf(text, StringComparison.Ordinal);
			linkLabel.LinkArea = linkStart >= 0 ? new LinkArea(linkStart, text.Length) : new LinkArea(0, 0);

			linkLabel.LinkClicked += LinkLabelOnLinkClicked;
			linkLabel.FlatStyle = FlatStyle.Flat;
			// The tree fills the control, while the label keeps DockStyle.None and is placed by
			// hand in OnResize.
			snTreeListView = new SNTreeListView()
			{
				Dock = DockStyle.Fill
			};

			snTreeListView.RaiseNodeAction += OnNodeAction;
			Controls.Add(linkLabel);
			Controls.Add(snTreeListView);
			// Subscribing first means later color changes are tracked; UpdateColors then applies
			// the current colors to the tree columns that exist at this point.
			SubscribeColorProvider(true);
			UpdateColors();

			UpdateTree(null, false);
		}

		/// <summary>
		/// The tree is shown when there is a root with at least one child, or when members were
		/// skipped even with no children; a null root always shows the label. The hidden branch
		/// does not clear the tree, so its earlier contents stay in the hidden view.
		/// </summary>
		public void UpdateTree(NavigateItem rootItem, bool isSomeMembersAreSkipped)
		{
			if ((rootItem != null) && ((rootItem.Children.Count > 0) | isSomeMembersAreSkipped))
			{
				snTreeListView.Visible = true;
				linkLabel.Visible = false;
				snTreeListView.UpdateTree(rootItem);
			}
			else
			{
				snTreeListView.Visible = false;
				linkLabel.Visible = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;
			disposed = true;
			if (disposing)
			{
				// Unsubscribing drops the provider's reference to this control through the Changed
				// handler.
				SubscribeColorProvider(false);
				snTreeListView.RaiseNodeAction -= OnNodeAction;
				// An error while disposing the tree is logged and not rethrown, so base.Dispose
				// still runs.
				try
				{
					snTreeListView.Dispose();
				}
				catch (Exception ex)
				{
					Tracer.WriteError(ex);
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Size changes also recompute the label layout.
			OnResize(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The label sits 30 px from the top with a 10% margin on each side; for example, Width
			// 500 gives x = 50 and a width of 400, and its height runs to the bottom edge.
			int leftCoordinate = Width / 10;
			linkLabel.Location = new Point(leftCoordinate, 30);
			linkLabel.Size = new Size(Width - (leftCoordinate * 2), Height - linkLabel.Top);
		}

		private void OnNodeAction(NavigateItem nodeRow)
		{
			// With no subscribers, the tree's node action is dropped.
			if (nodeActionHandler != null)
				nodeActionHandler(nodeRow);
		}

		private void LinkLabelOnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Shell.Utils.OnlineDocumentationHelper.ShowHelp(Shell.Utils.OnlineDocumentationHelper.DifferenceExplorerHelpUrl);
		}

		#region coloring

		private void SubscribeColorProvider(bool enabled)
		{
			// Without a registered ColorProvider the control keeps its default colors.
			if (!serviceProvider.CanResolve(typeof(ColorProvider)))
				return;
			var colorProvider = serviceProvider.Resolve<ColorProvider>();
			if (enabled)
				colorProvider.Changed += ColorProviderOnChanged;
			else
				colorProvider.Changed -= ColorProviderOnChanged;
		}

		/// <summary>
		/// The tree itself uses BackgroundColor and TextColor, while the cells of every current
		/// column use TreeColor and TreeTextColor. The grid pen is set on the TreeListPainter type,
		/// not on this tree instance.
		/// </summary>
		private void UpdateColors()
		{
			if (!serviceProvider.CanResolve(typeof(ColorProvider)))
				return;
			var colorProvider = serviceProvider.Resolve<ColorProvider>();
			snTreeListView.BackColor = colorProvider.GetColor(ColorIndex.BackgroundColor);
			snTreeListView.ForeColor = colorProvider.GetColor(ColorIndex.TextColor);
			TreeListPainter.GridLinePen = colorProvider.GetPen(ColorIndex.SeparatorColor);

			foreach (TreeListColumn treeListViewColumn in snTreeListView.Columns)
			{
				treeListViewColumn.CellFormat.BackColor = colorProvider.GetColor(ColorIndex.TreeColor);
				treeListViewColumn.CellFormat.ForeColor = colorProvider.GetColor(ColorIndex.TreeTextColor);
			}
			BackColor = colorProvider.GetColor(ColorIndex.BackgroundColor);
			linkLabel.ForeColor = colorProvider.GetColor(ColorIndex.TextColor);
			linkLabel.LinkColor = colorProvider.GetColor(ColorIndex.LinkColor);
			// Repaints so the new colors show at once.
			Invalidate();
		}

		private void ColorProviderOnChanged(object sender, EventArgs e)
		{
			UpdateColors();
		}
		#endregion
	}
}
