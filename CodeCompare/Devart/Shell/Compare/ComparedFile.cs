using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A file shown in a compare pane: its path (empty for a new text), title, language extension,
	/// kind, and the merge details (original path, conflict blocks).
	/// </summary>
	public class ComparedFile
	{
		private readonly List<ConflictBlock> conflictBlocks = new List<ConflictBlock>();

		public ComparedFile()
			: this(string.Empty, string.Empty, string.Empty, ComparedItemType.File, false)
		{
		}

		public ComparedFile(string file, string title, string languageExt, ComparedItemType type, bool isTempFile)
			: this(file, title, languageExt, type, isTempFile, string.Empty, string.Empty, string.Empty, 0)
		{
		}

		public ComparedFile(string file, string title, string languageExt, ComparedItemType type, bool isTempFile, string originalFilePath, string repositoryFilePath, string revision, int initialLine)
		{
			this.File = file ?? string.Empty;
			this.Title = title ?? string.Empty;
			this.LanguageExt = languageExt ?? string.Empty;
			this.Type = type;
			this.IsTempFile = isTempFile;
			this.OriginalFilePath = originalFilePath ?? string.Empty;
			this.RepositoryFilePath = repositoryFilePath ?? string.Empty;
			this.Revision = revision ?? string.Empty;
			this.InitialLine = initialLine;
			// The date of the original is taken now, so a later change of the copy can be told.
			if (this.OriginalFilePath.Length > 0 && System.IO.File.Exists(this.File))
				this.OriginalFileDate = System.IO.File.GetLastWriteTime(this.File);
		}

		public string File { get; set; }

		public string Title { get; set; }

		public string LanguageExt { get; set; }

		public ComparedItemType Type { get; set; }

		public bool IsTempFile { get; set; }

		public string OriginalFilePath { get; set; }

		public DateTime OriginalFileDate { get; set; }

		public string RepositoryFilePath { get; set; }

		public string Revision { get; set; }

		public int InitialLine { get; set; }

		public List<ConflictBlock> ConflictBlocks
		{
			get { return this.conflictBlocks; }
		}

		/// <summary>Makes this a new, empty text (no path, no title, no language).</summary>
		public void SetAsEmpty()
		{
			this.File = string.Empty;
			this.Title = string.Empty;
			this.LanguageExt = string.Empty;
			this.IsTempFile = false;
		}
	}
}
