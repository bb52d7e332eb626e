/*
 * Supplies MEF-exported text marker taggers for text views, and creates a DiffTagger only when
 * DiffTagManager reports that no diff tagger is attached to the view yet.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Ipc.Vs
{
  [Export(typeof(IViewTaggerProvider))]
  [ContentType("text")]
  [TagType(typeof(TextMarkerTag))]
  public class DiffTaggerProvider : IViewTaggerProvider
  {
    public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
    {
      // Returning null for a view that already has a tagger stops a second DiffTagger from
      // attaching to it; the `as` cast also gives null when T is not compatible.
      if (DiffTagManager.GetDiffTagger(textView) == null)
        return new DiffTagger(textView, buffer) as ITagger<T>;
      return null;
    }
  }
}
