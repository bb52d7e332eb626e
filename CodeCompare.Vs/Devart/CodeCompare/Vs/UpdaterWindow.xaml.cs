/*
 * A WPF dialog that reports the result of an update check: an error, a newer version, or that the
 * installed version is the latest. It makes itself its own DataContext, so the XAML binds straight
 * to its read-only properties. The auto-check flag is copied from VsUpdater when the dialog is
 * built and written back when it closes. The buttons set DialogResult so the caller learns whether
 * the user chose to get the update.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Devart.CodeCompare;
using Devart.Common;

#pragma warning disable CS1591

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Interaction logic for UpdaterWindow.xaml
  /// </summary>
  [SuppressMessage("ReSharper", "LocalizableElement", Justification = "No need to localize this")]
  public partial class UpdaterWindow : Window
  {
    /// <summary>
    /// A null version means no newer release; IsNewVersionAvaliable and the texts derived from it
    /// all depend on this.
    /// </summary>
    private readonly Version version;
    private readonly bool isBeta;
    /// <summary>
    /// When set, this takes precedence over version in GeneralText.
    /// </summary>
    private readonly string errorText;
    private bool autoUpdateCheck;
    private IProductInfo productInfo;

    public UpdaterWindow(Window ownerWindow)
      : this(ownerWindow, null, false, null)
    {
    }

    public UpdaterWindow(Window ownerWindow, Version version, bool isBeta)
      : this(ownerWindow, version, isBeta, null)
    {
    }

    public UpdaterWindow(Window ownerWindow, string errorText)
      : this(ownerWindow, null, false, errorText)
    {
    }
    
    /// <summary>
    /// productInfo is created before WpfAppIconImageHelper.Initialize, which reads it. DataContext
    /// is set last, once every field its bindings read has been assigned.
    /// </summary>
    public UpdaterWindow(Window ownerWindow, Version version, bool isBeta, string errorText)
    {
      this.version = version;
      this.isBeta = isBeta;
      autoUpdateCheck = VsUpdater.AutoUpdateCheck;
      this.errorText = errorText;
      productInfo = CodeCompareUtils.CreateProductInfo();
      Owner = ownerWindow;
      InitializeComponent();
      WpfAppIconImageHelper.Initialize(productInfo);
      Icon = WpfAppIconImageHelper.Icon;
      DataContext = this;
    }

    public bool IsNewVersionAvaliable
    {
      get
      {
        return version != null;
      }
    }

    public string ProductName
    {
      get { return productInfo.GetString(ProductInfoString.ProductName); }
    }

    public string GeneralText
    {
      get
      {
        // If both an error and a version are given, the error message is the one shown.
        if (errorText != null)
          return string.Format("Error occurred while checking for updates: {0}", errorText);

        if (IsNewVersionAvaliable)
          return "New version is available";

        return "You already have the latest version";
      }
    }

    public string CancelButtonText
    {
      get
      {
        // When an update exists, this button declines it; otherwise it is the only action, so it
        // reads OK.
        if (IsNewVersionAvaliable)
          return "Cancel";

        return "OK";
      }
    }

    public string NewVersionString
    {
      get
      {
        if (!IsNewVersionAvaliable)
          return string.Empty;

        return version.ToString();
      }
    }

    public bool IsSubscriptionExpired
    {
      get
      {
        LicenseInfo licenseInfo = ((ProductInfo)(productInfo as CodeCompareProductInfo)).CurrentLicense;
        // Only a subscription license marked as expired gives true; a null license gives false.
        return licenseInfo != null && licenseInfo.LicenseType == LicenseType.Subscription && licenseInfo.IsSubscriptionExpired;
      }
    }

    public string OldVersionString
    {
      get { return productInfo.Version.ToString(); }
    }

    public bool IsNewVersionBeta
    {
      get { return isBeta; }
    }

    public bool IsOldVersionBeta
    {
      get { return productInfo.BuildType == BuildType.Beta; }
    }

    public bool AutoUpdateCheck
    {
      get
      {
        return autoUpdateCheck;
      }
      set
      {
        // The change is held here and saved only in OnClosed, whichever button closes the window.
        autoUpdateCheck = value;
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      VsUpdater.AutoUpdateCheck = autoUpdateCheck;
      base.OnClosed(e);
    }

    private void GetNowButton_Click(object sender, RoutedEventArgs e)
    {
      // When the window is shown with ShowDialog, setting DialogResult closes it and returns true
      // to the caller.
      DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }

    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {
      // Opens the target of whichever hyperlink raised the click.
      MiscUtils.OpenLink((sender as Hyperlink).NavigateUri.ToString());
    }
  }
}
