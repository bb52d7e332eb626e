using System.Text;

namespace Devart.Shell
{
	/// <summary>An editor that tells the encoding and line ending of its text.</summary>
	public interface IEncodingProvider
	{
		void GetEncodingInfo(out Encoding encoding, out string eol);
	}
}
