namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// A changed run of characters inside one line of a Different block: Start is the column of
	/// its first character, Length the number of characters.
	/// </summary>
	public struct InlineDifference
	{
		private readonly int line;
		private readonly int start;
		private readonly int length;

		public InlineDifference(int line, int start, int length)
		{
			this.line = line;
			this.start = start;
			this.length = length;
		}

		public int Line
		{
			get { return this.line; }
		}

		public int Start
		{
			get { return this.start; }
		}

		public int Length
		{
			get { return this.length; }
		}
	}
}
