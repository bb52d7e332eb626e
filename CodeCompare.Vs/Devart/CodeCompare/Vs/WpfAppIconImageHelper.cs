/*
 * Converts the product's GDI+ icon and application image into WPF BitmapSource objects for
 * display. Initialize must be called with the product info before Icon or Image is read, otherwise
 * both throw ArgumentNullException. Every read builds a fresh BitmapSource through a temporary
 * Bitmap and a GDI bitmap handle, and both are released after conversion.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Devart.Common;

namespace Devart.CodeCompare.Vs
{
  static class WpfAppIconImageHelper
  {
    /// <summary>
    /// The temporary Bitmap is disposed right after its HBITMAP has been converted, so each call
    /// leaves no GDI+ object behind.
    /// </summary>
    private static BitmapSource ToBitmapSource(this Icon source)
    {
      Bitmap tempCompareIconImage = source.ToBitmap();
      BitmapSource result = tempCompareIconImage.ToBitmapSource();

      tempCompareIconImage.Dispose();

      return result;
    }

    private static BitmapSource ToBitmapSource(this Image source)
    {
      Bitmap tempCompareIconImage = new Bitmap(source);
      BitmapSource result = tempCompareIconImage.ToBitmapSource();

      tempCompareIconImage.Dispose();

      return result;
    }

    /// <summary>
    /// A Win32Exception from conversion yields null; the handle from GetHbitmap is deleted in the
    /// finally block whether or not conversion succeeds.
    /// </summary>
    private static BitmapSource ToBitmapSource(this Bitmap source)
    {
      BitmapSource bitSrc = null;
      var hBitmap = source.GetHbitmap();
      try
      {
        bitSrc = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
          Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
      }
      catch (Win32Exception)
      {
        bitSrc = null;
      }
      finally
      {
        UnsafeNativeMethods.DeleteObject(hBitmap);
      }
      return bitSrc;
    }

    /// <summary>
    /// Set once through Initialize and read by both image properties.
    /// </summary>
    private static IProductInfo productInfo;
    public static void Initialize(IProductInfo pi)
    {
      productInfo = pi;
    }

    public static ImageSource Icon
    {
      get
      {
        if (productInfo == null) throw new ArgumentNullException(nameof(productInfo));
        return productInfo.Icon.ToBitmapSource();
      }
    }
    public static ImageSource Image
    {
      get
      {
        if (productInfo == null) throw new ArgumentNullException(nameof(productInfo));
        return productInfo.GetImage(ProductImage.Application).ToBitmapSource();
      }
    }
  }
}
