/*
 * Decides whether two streams hold the same bytes from their current positions onward. It reads
 * both streams in 64 KB blocks and compares them.
 */
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// Byte-by-byte comparison of two streams from their current positions.
	/// </summary>
	public static class StreamCompareHelper
	{
		private const int BufferSize = 64 * 1024;

		public static bool Compare(Stream first, Stream second)
		{
			// The length check is a shortcut that runs only when both streams can seek. It
			// compares the bytes left after each position.
			if (first.CanSeek && second.CanSeek && first.Length - first.Position != second.Length - second.Position)
			{
				return false;
			}

			byte[] buffer1 = new byte[BufferSize];
			byte[] buffer2 = new byte[BufferSize];
			while (true)
			{
				int read1 = ReadBlock(first, buffer1);
				int read2 = ReadBlock(second, buffer2);
				if (read1 != read2)
				{
					return false;
				}
				if (read1 == 0)
				{
					return true;
				}
				for (int i = 0; i < read1; i++)
				{
					if (buffer1[i] != buffer2[i])
					{
						return false;
					}
				}
			}
		}

		private static int ReadBlock(Stream stream, byte[] buffer)
		{
			int total = 0;
			int read;
			// This keeps reading until the buffer is full or Read returns 0. Short reads therefore
			// cannot make the two block counts differ while the data is equal.
			while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
			{
				total += read;
			}
			return total;
		}
	}
}
