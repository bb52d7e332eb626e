/*
 * Holds the settings of a text comparison on top of CompareOptionsBase. Each setter stores a new
 * value and calls OnOptionChanged only when the value differs, so assigning the current value
 * raises nothing. AssignTextCompareOptions copies all ten settings from another instance, and
 * AssignInternal chains that copy after the base copy.
 */
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Options of a text comparison: what the engine ignores, the in-line granularity, similar
	/// lines, and the view settings of the compare control.
	/// </summary>
	public class TextCompareOptions : CompareOptionsBase
	{
		/// <summary>
		/// A new instance ignores nothing: case, spaces, comments and line breaks all count.
		/// Similar lines, outlining and scroll synchronization start on, quality starts at 3, and
		/// symbol comparison is case-sensitive.
		/// </summary>
		private bool ignoreCase;
		private bool ignoreSpaces;
		private bool ignoreComments;
		private bool ignoreNewLines;
		private bool findSimilarLines = true;
		private bool useOutlining = true;
		private bool smartCollapseAfterOpening;
		private bool enableScrollSynchronization = true;
		private int comparisonQuality = 3;
		private SymbolComparisonType symbolComparison = SymbolComparisonType.CaseSensitive;

		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			// The equality check keeps a repeated assignment of the same value from calling
			// OnOptionChanged, and every other setter here follows the same pattern.
			set { if (this.ignoreCase != value) { this.ignoreCase = value; OnOptionChanged(); } }
		}

		public bool IgnoreSpaces
		{
			get { return this.ignoreSpaces; }
			set { if (this.ignoreSpaces != value) { this.ignoreSpaces = value; OnOptionChanged(); } }
		}

		public bool IgnoreComments
		{
			get { return this.ignoreComments; }
			set { if (this.ignoreComments != value) { this.ignoreComments = value; OnOptionChanged(); } }
		}

		public bool IgnoreNewLines
		{
			get { return this.ignoreNewLines; }
			set { if (this.ignoreNewLines != value) { this.ignoreNewLines = value; OnOptionChanged(); } }
		}

		public bool FindSimilarLines
		{
			get { return this.findSimilarLines; }
			set { if (this.findSimilarLines != value) { this.findSimilarLines = value; OnOptionChanged(); } }
		}

		public virtual bool UseOutlining
		{
			get { return this.useOutlining; }
			set { if (this.useOutlining != value) { this.useOutlining = value; OnOptionChanged(); } }
		}

		public bool SmartCollapseAfterOpening
		{
			get { return this.smartCollapseAfterOpening; }
			set { if (this.smartCollapseAfterOpening != value) { this.smartCollapseAfterOpening = value; OnOptionChanged(); } }
		}

		public bool EnableScrollSynchronization
		{
			get { return this.enableScrollSynchronization; }
			set { if (this.enableScrollSynchronization != value) { this.enableScrollSynchronization = value; OnOptionChanged(); } }
		}

		/// <summary>1 (fast) to 10 (thorough).</summary>
		public int ComparisonQuality
		{
			get { return this.comparisonQuality; }
			set { if (this.comparisonQuality != value) { this.comparisonQuality = value; OnOptionChanged(); } }
		}

		public virtual SymbolComparisonType SymbolComparison
		{
			get { return this.symbolComparison; }
			set { if (this.symbolComparison != value) { this.symbolComparison = value; OnOptionChanged(); } }
		}

		public void AssignTextCompareOptions(TextCompareOptions other)
		{
			// BeginUpdate and EndUpdate bracket the whole copy, and the finally runs EndUpdate
			// even when a setter, or a null other, throws.
			BeginUpdate();
			try
			{
				this.IgnoreCase = other.IgnoreCase;
				this.IgnoreSpaces = other.IgnoreSpaces;
				this.IgnoreComments = other.IgnoreComments;
				this.IgnoreNewLines = other.IgnoreNewLines;
				// The findSimilarLines, useOutlining and symbolComparison values are read from
				// other's fields, not its properties. For the two virtual properties, this copies
				// the stored value even if a subclass overrides the getter.
				this.FindSimilarLines = other.findSimilarLines;
				this.UseOutlining = other.useOutlining;
				this.SmartCollapseAfterOpening = other.SmartCollapseAfterOpening;
				this.EnableScrollSynchronization = other.EnableScrollSynchronization;
				this.ComparisonQuality = other.ComparisonQuality;
				this.SymbolComparison = other.symbolComparison;
			}
			finally
			{
				EndUpdate();
			}
		}

		protected override void AssignInternal(CompareOptionsBase other)
		{
			// The base part is copied first. The text settings follow only when other is a
			// TextCompareOptions, so any other options type copies just the base part.
			base.AssignInternal(other);
			TextCompareOptions options = other as TextCompareOptions;
			if (options != null)
				AssignTextCompareOptions(options);
		}
	}
}
