/*
 * Static strings naming the host IDE and its extension gallery, plus a gallery prefix and two
 * marketplace listing addresses: one for the review section and one for the product page.
 */
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Vs
{
    internal static class VsInfoHelper
    {
        public static readonly string IDEName = "Visual Studio";
        public static readonly string IDEGalleryPrefix = "VSG";
        public static readonly string IDEGalleryName = "Visual Studio Marketplace";

        public static readonly string IDEGalleryProductReviewLink = @"https://marketplace.visualstudio.com/items?itemName=DevartSoftware.CodeCompare#review-details";
        public static readonly string ProductDownloadLink = @"https://marketplace.visualstudio.com/items?itemName=DevartSoftware.CodeCompare";
    }
}
