using System.Drawing;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Colours and alignment of one cell or header. An empty colour means "use the view's own".
	/// </summary>
	public class TextFormatting
	{
		public TextFormatting()
		{
			TextAlignment = ContentAlignment.MiddleLeft;
		}

		public Color BackColor { get; set; }

		public Color ForeColor { get; set; }

		public ContentAlignment TextAlignment { get; set; }

		public TextFormatting Clone()
		{
			return (TextFormatting)MemberwiseClone();
		}
	}
}
