/*
 * Contract through which a diff tagger receives the spans it should tag.
 */
using System.Collections;

namespace Devart.CodeCompare.Vs
{
	public interface IDiffTagger
	{
		void SetTags(IEnumerable spans);
	}
}
