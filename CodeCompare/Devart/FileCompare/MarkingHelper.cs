/*
 * Sets the marker image and hint text of a picture box for a compared item's state. Images come
 * from one strip, loaded once from an embedded resource, with indexes 0 to 3 mapped to the four
 * handled states.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;

namespace Devart.FileCompare
{
  public static class MarkingHelper
  {
    /// <summary>
    /// Static and shared by every call; the resource stream is read once, when the class is first
    /// used.
    /// </summary>
    private static readonly ImageStrip strip = 
      new ImageStrip(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MarkingHelper).Namespace + ".Images.ComparisonMarks.png"), 
        40, 16);

    public static void UpdateMarker(HintablePictureBox pictureBox, ComparedItemType itemType)
    {
      Image image = null;
      string hint = string.Empty;
      string hintTitle = string.Empty;

      // Any item type not listed here leaves image null and both hint strings empty, so the
      // picture box is hidden.
      switch (itemType)
      {
        case ComparedItemType.NotEqualDependent:
          image = strip[0];
          hintTitle = Resources.Strings.DependentMismatchHintTitle;
          hint = Resources.Strings.DependentMismatchHintText;
          break;
        case ComparedItemType.NotEqualIndependent:
          image = strip[1];
          hintTitle = Resources.Strings.IndependentMismatchHintTitle;
          hint = Resources.Strings.IndependentMismatchHint;
          break;
        case ComparedItemType.Missing:
          image = strip[2];
          hintTitle = Resources.Strings.MissingElementHintTitle;
          hint = Resources.Strings.MissingElementHintText;
         break;
        case ComparedItemType.Offtopic:
         image = strip[3];
         hintTitle = Resources.Strings.OffTopicHintTitle;
         hint = Resources.Strings.OffTopicHint;
         break;
      }

      pictureBox.HintTitle = hintTitle;
      pictureBox.Hint = hint;
      // Visibility is set from the chosen image, so a cleared marker both hides and loses its
      // hint.
      pictureBox.Visible = image != null;
      pictureBox.Image = image;
    }
  }
}
