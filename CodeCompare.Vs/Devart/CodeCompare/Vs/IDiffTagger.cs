using System.Collections;
namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Tagger that marks differences in a text view.
    /// </summary>
    public interface IDiffTagger
    {
        /// <summary>
        /// Sets the tagged spans.
        /// </summary>
        /// <param name="spans">The spans.</param>
        void SetTags(IEnumerable spans);
    }
}
