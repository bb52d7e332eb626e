/*
 * Supplies Visual Studio's editor with a DiffTagger for text views; MEF finds the exported
 * provider, and the editor calls CreateTagger for each view and buffer pair it wants tags for.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.CodeCompare.Vs;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace Devart.CodeCompare.Ipc.Vs
{
	[Export(typeof (IViewTaggerProvider))]
	[TagType(typeof (TextMarkerTag))]
	[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "ITagger objects are disposed via the dispose event handler")]
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated Silently by VS using MEF for text editor extension implementation")]
	[ContentType("text")]
	public class DiffTaggerProvider : IViewTaggerProvider
	{
		public DiffTaggerProvider()
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		[SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "Ownership of the constructed object is transfered to the caller")]
		public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T: ITag
		{
			// A view for which DiffTagManager already reports a diff tagger gets null, so repeated
			// requests for the same view do not stack a second tagger on it.
			if (DiffTagManager.GetDiffTagger(textView) != null)
				return null;

			// The as-cast gives null when the requested tag type T cannot be served by DiffTagger,
			// so requests for unrelated tag types get no tagger.
			return new DiffTagger(textView, buffer) as ITagger<T>;
		}
	}
}
