/*
 * Makes a file-comparison action for one fixed pair of files: the two files given to the
 * constructor become the default arguments of the comparison it opens.
 */
using Devart.Shell.Compare;
using Devart.Shell.Studio;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Opens a file comparison of two given files.
	/// </summary>
	internal sealed class FilePairCompareAction : StudioCreateFileCompareAction
	{
		private readonly ComparedFile _source;
		private readonly ComparedFile _target;

		public FilePairCompareAction(ComparedFile source, ComparedFile target)
		{
			_source = source;
			_target = target;
		}

		protected override Devart.Shell.Compare.ComparedArgs CreateDefaultArgs()
		{
			// The source file goes first and the target second in the array, and the layout is
			// left to Auto.
			return new Devart.Shell.Compare.ComparedArgs(null, string.Empty, ComparisonLayout.Auto, new ComparedFile[] { _source, _target });
		}
	}
}
