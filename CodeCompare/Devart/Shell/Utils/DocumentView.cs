/*
 * A view of a document that holds its name, caption, view type or image, type name and image
 * index, all fixed when it is built. Only the control that shows it and its visibility can change
 * later.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Utils
{
	/// <summary>A document view: name, caption, image and the control that shows it.</summary>
	public class DocumentView : IDocumentView
	{
		public DocumentView(string name, string caption, string viewType, string typeName, int imageIndex)
		{
			this.Name = name;
			this.Caption = caption;
			this.ViewType = viewType;
			this.TypeName = typeName;
			this.ImageIndex = imageIndex;
		}

		/// <summary>
		/// Takes an image instead of a view type, so ViewType stays null here.
		/// </summary>
		public DocumentView(string name, string caption, Image image, string typeName, int imageIndex)
			: this(name, caption, (string)null, typeName, imageIndex)
		{
			this.Image = image;
		}

		public string Name { get; private set; }

		public string Caption { get; private set; }

		public string ViewType { get; private set; }

		public string TypeName { get; private set; }

		public Image Image { get; private set; }

		public int ImageIndex { get; private set; }

		public Control Control { get; set; }

		public bool Visible { get; set; }
	}
}
