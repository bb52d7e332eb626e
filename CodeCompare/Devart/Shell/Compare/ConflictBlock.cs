/*
 * Holds one merge conflict block of a compared file and stores it in binary as four 32-bit
 * integers.
 */
using System.IO;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A merge conflict region of a compared file: its id, its lines and the hash of its text.
	/// </summary>
	public class ConflictBlock
	{
		private readonly int id;
		private readonly int startLine;
		private readonly int lineCount;
		private readonly int hash;

		public ConflictBlock(int id, int startLine, int lineCount, int hash)
		{
			this.id = id;
			this.startLine = startLine;
			this.lineCount = lineCount;
			this.hash = hash;
		}

		public int Id
		{
			get { return this.id; }
		}

		public int StartLine
		{
			get { return this.startLine; }
		}

		public int LineCount
		{
			get { return this.lineCount; }
		}

		public int EndLine
		{
			get { return this.startLine + this.lineCount; }
		}

		public int Hash
		{
			get { return this.hash; }
		}

		/// <summary>
		/// Reads the fields in the order Write emits them (id, start line, line count, hash), 16
		/// bytes per block, so the two orders must stay in step.
		/// </summary>
		public static ConflictBlock Read(BinaryReader reader)
		{
			int id = reader.ReadInt32();
			int startLine = reader.ReadInt32();
			int lineCount = reader.ReadInt32();
			int hash = reader.ReadInt32();
			return new ConflictBlock(id, startLine, lineCount, hash);
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(this.id);
			writer.Write(this.startLine);
			writer.Write(this.lineCount);
			writer.Write(this.hash);
		}
	}
}
