/*
 * Highlights difference ranges in editor views with a marker tag. The provider gives each text
 * view at most one DiffTagger, using DiffTagManager as the registry, and the tagger adds itself to
 * that registry in its constructor. SetTags replaces every existing tag with tracking spans built
 * from line and column positions. Each span carries a DiffTag whose format name points at
 * DiffTagFormatDefinition, which supplies the background color.
 */
using Devart.CodeCompare.Vs;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using System.Collections;
using System.ComponentModel.Composition;
using System.Windows.Media;

namespace Devart.CodeCompare.Ipc.Vs
{
    class DiffTagger : SimpleTagger<DiffTag>, IDiffTagger
    {
        private readonly ITextView textView;
        private readonly ITextBuffer buffer;

        public DiffTagger(ITextView textView, ITextBuffer buffer)
            : base(buffer)
        {
            this.textView = textView;
            this.buffer = buffer;
            DiffTagManager.RegisterDiffTagger(textView, this);
        }

        /// <summary>
        /// The registration is removed only when the garbage collector finalizes this tagger, not
        /// when the view closes.
        /// </summary>
        ~DiffTagger()
        {
            DiffTagManager.UnregisterDiffTagger(textView);
        }

        /// <summary>
        /// Each item is cast to Shell.TextSpan, with Y used as a zero-based line number and X as a
        /// column; other item types throw in the loop.
        /// </summary>
        public void SetTags(IEnumerable spans)
        {
            ITextSnapshot snapshot = buffer.CurrentSnapshot;

            if (snapshot == null)
                return;

            // Update batches the removals and additions so listeners see one change when the using
            // block ends.
            using (base.Update())
            {
                // All old tags are removed first, so the new spans replace the previous set rather
                // than merging with it.
                base.RemoveTagSpans(delegate { return true; });

                // currentY and currentLine cache the last line looked up, so spans on the same
                // line skip a repeat lookup; a line number past the end gives null, and that span
                // is skipped.
                ITextSnapshotLine currentLine = null;
                int currentY = -1;
                int lineCount = snapshot.LineCount;
                int maxPos = snapshot.Length - 1;
                foreach (Shell.TextSpan span in spans)
                {
                    int y = span.Start.Y;
                    if (y != currentY)
                    {
                        currentY = y;
                        if (y < lineCount)
                            currentLine = snapshot.GetLineFromLineNumber(y);
                        else
                            currentLine = null;
                    }

                    if (currentLine != null)
                    {
                        // The start is clamped to the last character index: with length 10 and a
                        // line starting at 8, X = 5 gives 13, which becomes 9.
                        int start = System.Math.Min(currentLine.Start.Position + span.Start.X, maxPos);

                        // The end line goes through the same cache, so a span ending on its start
                        // line needs no second lookup.
                        y = span.End.Y;
                        if (y != currentY)
                        {
                            currentY = y;
                            if (y < lineCount)
                                currentLine = snapshot.GetLineFromLineNumber(y);
                            else
                                currentLine = null;
                        }

                        if (currentLine != null)
                        {
                            // The end is exclusive, so it is clamped to the snapshot length; the
                            // span length is end minus start.
                            int end = System.Math.Min(currentLine.Start.Position + span.End.X, maxPos + 1);
                            // EdgeInclusive makes the highlight grow when text is typed at either
                            // of its edges.
                            base.CreateTagSpan(
                                buffer.CurrentSnapshot.CreateTrackingSpan(start, end - start, SpanTrackingMode.EdgeInclusive),
                                new DiffTag());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Implements an ITagger for DiffTags via a tag provider (registered below).
    /// The [TagType] attribute indicates that this tagger creates TextMarkerTags.
    /// </summary>

    [Export(typeof(IViewTaggerProvider))]
    [ContentType("text")]
    [TagType(typeof(Microsoft.VisualStudio.Text.Tagging.TextMarkerTag))]
    public class DiffTaggerProvider : IViewTaggerProvider
    {
        /// <summary>
        /// Returns null when the view already has a tagger, so only the first buffer requested for
        /// a view gets one; the cast also yields null when T is not a tag type this tagger
        /// produces.
        /// </summary>
        public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
        {
            if (DiffTagManager.GetDiffTagger(textView) == null)
                return new DiffTagger(textView, buffer) as ITagger<T>;
            else
                return null;
        }
    }

    /// <summary>
    /// Defines an editor format for the DiffTag type that has a settable background color
    /// </summary>

    [Export(typeof(EditorFormatDefinition))]
    [Name("MarkerFormatDefinition/CodeCompareDiff")]
    [UserVisible(true)]
    public class DiffTagFormatDefinition : MarkerFormatDefinition
    {
        public DiffTagFormatDefinition()
        {
            // The foreground is transparent so the editor keeps the text's own color, and only the
            // background marks the difference.
            this.BackgroundColor = Color.FromArgb(0xFF, 0xBF, 0xEA, 0xFF);
            this.ForegroundColor = Colors.Transparent;
            this.DisplayName = "Code Compare Symbol Difference";
            this.ZOrder = 5;
        }
    }

    /// <summary>
    /// Diff TextMarkerTag 
    /// </summary>

    public class DiffTag : TextMarkerTag
    {
        /// <summary>
        /// The name must match the [Name] on DiffTagFormatDefinition, because that name is how the
        /// editor finds the colors.
        /// </summary>
        public DiffTag() : base("MarkerFormatDefinition/CodeCompareDiff") { }
    }
}
