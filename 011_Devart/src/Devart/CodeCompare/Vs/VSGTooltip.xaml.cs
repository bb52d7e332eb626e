/*
 * WPF user control showing a hyperlink whose text and target come from ResourceKeys. Clicking
 * close raises Closed, and clicking the link opens it through MiscUtils and then raises
 * LinkClicked. DataContext is the control itself, so its XAML binds to its own members.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devart.Shell.Compare;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
   public partial class VSGTooltip: UserControl
   {
     public VSGTooltip()
    {
      InitializeComponent();
      // Inlines set in XAML are cleared first, so the hyperlink shows only the resource text.
      hyperlink.Inlines.Clear();
      hyperlink.Inlines.Add(new System.Windows.Documents.Run(ResourceKeys.ResourceKeyThree));
      hyperlink.NavigateUri = new Uri(ResourceKeys.ResourceKeyFour);
      DataContext = this; 
    }
    public event EventHandler Closed;
    public event EventHandler LinkClicked;
    private void CloseClick(object sender, RoutedEventArgs args)
    {
      if(Closed != null)
        Closed(this, EventArgs.Empty);
    }
    private void NavigateLink(object sender, RoutedEventArgs args)
    {
      MiscUtils.OpenLink((sender as System.Windows.Documents.Hyperlink).NavigateUri.ToString());
      if(LinkClicked != null)
        LinkClicked(this, EventArgs.Empty);
    }
   }
}
