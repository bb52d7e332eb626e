using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// What a file comparison starts with: the files of its slots (first, second, base …), the
	/// layout, and whom to tell when it closes.
	/// </summary>
	public class ComparedArgs
	{
		private readonly CodeCompareCloseHandler closeHandler;
		private readonly ComparedFile[] files;

		public ComparedArgs(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, bool noActivate, ComparedFile[] files)
			: this(closeHandler, sourceControl, comparisonLayout, files)
		{
			this.NoActivate = noActivate;
		}

		public ComparedArgs(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedFile[] files)
		{
			this.closeHandler = closeHandler;
			this.SourceControl = sourceControl;
			this.ComparisonLayout = comparisonLayout;
			this.files = files ?? new ComparedFile[0];
		}

		public string SourceControl { get; private set; }

		public ComparisonLayout ComparisonLayout { get; private set; }

		public bool NoActivate { get; set; }

		/// <summary>The file of a slot (Left is the first), or null when the slot has none.</summary>
		public ComparedFile GetComparedFile(UnitIndex unitIndex)
		{
			int i = (int)unitIndex - 1;
			return i >= 0 && i < this.files.Length ? this.files[i] : null;
		}

		public ComparedFile[] ToArray()
		{
			return (ComparedFile[])this.files.Clone();
		}

		/// <summary>Tells the close handler which file (if any) is the result of the comparison.</summary>
		public void OnCloseCompare(ComparedFile resultFile)
		{
			if (this.closeHandler != null)
				this.closeHandler(this, new CodeCompareCloseEventArgs(resultFile != null ? resultFile.File : null));
		}
	}
}
