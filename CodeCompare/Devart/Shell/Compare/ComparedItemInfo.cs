using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// One side of a comparison as the launcher sends it. Items are equal when their type and file are
	/// (no file and an empty name alike), so an item given only a title still counts as empty.
	/// </summary>
	public struct ComparedItemInfo
	{
		public ComparedItemInfo(ComparedItemType type, string fileName)
			: this()
		{
			this.Type = type;
			this.FileName = fileName;
			this.ConflictBlocks = new List<ConflictBlock>();
		}

		/// <summary>
		/// A new empty item each time, so no two items share a conflict block list.
		/// </summary>
		public static ComparedItemInfo Empty
		{
			get { return new ComparedItemInfo(ComparedItemType.None, null); }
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

		public List<ConflictBlock> ConflictBlocks { get; private set; }

		public static bool operator ==(ComparedItemInfo a, ComparedItemInfo b)
		{
			return a.Type == b.Type && (a.FileName ?? string.Empty) == (b.FileName ?? string.Empty);
		}

		public static bool operator !=(ComparedItemInfo a, ComparedItemInfo b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is ComparedItemInfo && this == (ComparedItemInfo)obj;
		}

		public override int GetHashCode()
		{
			return (this.FileName ?? string.Empty).GetHashCode() ^ (int)this.Type;
		}
	}
}
