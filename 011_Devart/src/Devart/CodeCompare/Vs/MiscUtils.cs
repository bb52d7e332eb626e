/*
 * Holds marker strings for resource text and a helper that converts the stored product icon and
 * image into WPF image sources. SetProductInfo must be called first; otherwise GetIcon and
 * GetProductImage throw ArgumentNullException. Each conversion copies the source into a temporary
 * GDI+ bitmap and builds a WPF bitmap from its GDI handle. It then frees both the handle and the
 * temporary bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;
using Devart.Common;

namespace Devart.CodeCompare.Vs {
	internal static class ResourceKeys {
		public static readonly string ResourceKeyOne = "<s>";
		public static readonly string ResourceKeyTwo = "</s>";
		public static readonly string ResourceKeyThree = "<email>";
		public static readonly string ResourceKeyFour = "</email>";
		public static readonly string ResourceKeyFive = "<b>";

	}

	internal static class ProductImageHelper {
		private static IProductInfo productInfo;

		public static ImageSource GetIcon() {
			if(productInfo == null)
				throw new ArgumentNullException("productInfo");
			return productInfo.Icon.ToWpfImage();
		}

		public static ImageSource GetProductImage() {
			if(productInfo == null)
				throw new ArgumentNullException("productInfo");
			return productInfo.GetImage(ProductImage.Image).ToWpfImage();
		}

		public static void SetProductInfo(IProductInfo productInfo) {
			ProductImageHelper.productInfo = productInfo;
		}

		private static BitmapSource ToWpfImage(this System.Drawing.Icon icon) {
			Bitmap bitmap = icon.ToBitmap();
			BitmapSource source = bitmap.ToWpfImage();
			bitmap.Dispose();
			return source;
		}

		private static BitmapSource ToWpfImage(this System.Drawing.Image image) {
			// Copies the image into a new Bitmap, which is disposed after conversion; the caller's
			// image is left as it is.
			Bitmap bitmap = new Bitmap(image);
			BitmapSource source = bitmap.ToWpfImage();
			bitmap.Dispose();
			return source;
		}

		private static BitmapSource ToWpfImage(this System.Drawing.Bitmap bitmap) {
			BitmapSource result = null;
			// The GDI handle is deleted in the finally block on both paths. A Win32Exception
			// during conversion makes the result null instead of propagating.
			IntPtr hBitmap = bitmap.GetHbitmap();
			try {
				result = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			}
			catch(System.ComponentModel.Win32Exception) {
				result = null;
			}
			finally {
				UnsafeNativeMethods.DeleteObject(hBitmap);
			}
			return result;
		}
	}
}
