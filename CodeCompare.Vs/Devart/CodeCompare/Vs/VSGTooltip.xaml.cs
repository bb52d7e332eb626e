/*
 * Code-behind for a tooltip control that shows a link to the IDE gallery's product review page and
 * raises Closed or LinkClicked when its close button or its link is clicked.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using Devart.Shell.Utils;
using Devart.Common;

namespace Devart.CodeCompare.Vs
{
  public partial class VSGTooltip : UserControl
  {
    public VSGTooltip()
    {
      InitializeComponent();

      // The link's XAML text is replaced by the gallery name, and its target is set to the review
      // link that Hyperlink_Click later opens before it raises LinkClicked.
      hyperlink.Inlines.Clear();
      hyperlink.Inlines.Add(new System.Windows.Documents.Run(VsInfoHelper.IDEGalleryName));
      hyperlink.NavigateUri = new System.Uri(VsInfoHelper.IDEGalleryProductReviewLink);

      DataContext = this;
    }

    public event EventHandler Closed;
    public event EventHandler LinkClicked;

    private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      if (Closed != null)
      {
        Closed(this, EventArgs.Empty);
      }
    }

    private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MiscUtils.OpenLink((sender as Hyperlink).NavigateUri.ToString());
      if (LinkClicked != null)
      {
        LinkClicked(this, EventArgs.Empty);
      }
    }
  }
}
