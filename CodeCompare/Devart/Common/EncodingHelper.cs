using System;
using System.IO;
using System.Text;

namespace Devart.Common
{
	/// <summary>
	/// Text encoding detection: a byte order mark wins; without one, text that decodes as strict
	/// UTF-8 is UTF-8 and anything else is the system default code page.
	/// </summary>
	public static class EncodingHelper
	{
		private const int SampleSize = 64 * 1024;

		/// <summary>
		/// Reads from the stream's current position; bom is the length of the mark found (0 when
		/// none).
		/// </summary>
		public static void GetEncoding(Stream stream, out Encoding encoding, out int bom)
		{
			byte[] sample = new byte[SampleSize];
			int count = 0;
			int read;
			while (count < sample.Length && (read = stream.Read(sample, count, sample.Length - count)) > 0)
			{
				count += read;
			}
			encoding = Detect(sample, count, out bom);
		}

		public static string ReadText(Stream stream, out Encoding encoding)
		{
			long start = stream.Position;
			int bom;
			GetEncoding(stream, out encoding, out bom);
			stream.Position = start + bom;
			using (StreamReader reader = new StreamReader(stream, encoding, false))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The first line break in the text; with none, the platform's one when useDefault is set,
		/// otherwise null.
		/// </summary>
		public static string GetNewLine(string text, bool useDefault)
		{
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == '\r')
					{
						return i + 1 < text.Length && text[i + 1] == '\n' ? "\r\n" : "\r";
					}
					if (text[i] == '\n')
					{
						return "\n";
					}
				}
			}
			return useDefault ? Environment.NewLine : null;
		}

		/// <summary>
		/// Keeps the encoding when it can hold the text; otherwise UTF-8.
		/// </summary>
		public static Encoding ValidateEncoding(string text, Encoding encoding)
		{
			if (encoding == null)
			{
				return new UTF8Encoding(false);
			}
			if (string.IsNullOrEmpty(text) || encoding is UTF8Encoding || encoding is UnicodeEncoding || encoding is UTF32Encoding)
			{
				return encoding;
			}
			Encoding strict = Encoding.GetEncoding(encoding.CodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
			try
			{
				strict.GetByteCount(text);
				return encoding;
			}
			catch (EncoderFallbackException)
			{
				return new UTF8Encoding(false);
			}
		}

		private static Encoding Detect(byte[] data, int count, out int bom)
		{
			if (count >= 4 && data[0] == 0xFF && data[1] == 0xFE && data[2] == 0 && data[3] == 0)
			{
				bom = 4;
				return Encoding.UTF32;
			}
			if (count >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
			{
				bom = 3;
				return Encoding.UTF8;
			}
			if (count >= 2 && data[0] == 0xFF && data[1] == 0xFE)
			{
				bom = 2;
				return Encoding.Unicode;
			}
			if (count >= 2 && data[0] == 0xFE && data[1] == 0xFF)
			{
				bom = 2;
				return Encoding.BigEndianUnicode;
			}

			bom = 0;
			Decoder decoder = new UTF8Encoding(false, true).GetDecoder();
			try
			{
				// A multi-byte sequence cut at the end of the sample is not an error.
				decoder.GetCharCount(data, 0, count, false);
				return new UTF8Encoding(false);
			}
			catch (DecoderFallbackException)
			{
				return Encoding.Default;
			}
		}
	}
}
