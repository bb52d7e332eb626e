using System.Text;

namespace Devart.Shell
{
	/// <summary>A document saved in a chosen text encoding.</summary>
	public interface ISupportEncoding
	{
		Encoding Encoding { get; set; }
	}
}
