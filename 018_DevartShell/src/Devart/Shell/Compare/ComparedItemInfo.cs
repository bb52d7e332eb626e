using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A compared item as the launcher sends it to the app: path, kind, title, language and the
	/// merge details. Empty stands for "no item".
	/// </summary>
	public class ComparedItemInfo
	{
		public static readonly ComparedItemInfo Empty = new ComparedItemInfo(ComparedItemType.None, string.Empty);

		private readonly List<ConflictBlock> conflictBlocks = new List<ConflictBlock>();

		public ComparedItemInfo(ComparedItemType type, string fileName)
		{
			this.Type = type;
			this.FileName = fileName;
		}

		public ComparedItemType Type { get; set; }

		public string FileName { get; set; }

		public string Title { get; set; }

		public string LangExt { get; set; }

		public bool IsTempFile { get; set; }

		public string OriginalFilePath { get; set; }

		public string RepositoryFilePath { get; set; }

		public string Revision { get; set; }

		public int InitialLine { get; set; }

		public List<ConflictBlock> ConflictBlocks
		{
			get { return this.conflictBlocks; }
		}
	}
}
