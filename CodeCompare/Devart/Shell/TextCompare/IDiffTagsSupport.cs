using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>An editor that highlights the changed characters itself.</summary>
	public interface IDiffTagsSupport
	{
		void SetDiffTags(ICollection<TextSpan> spans);
	}
}
