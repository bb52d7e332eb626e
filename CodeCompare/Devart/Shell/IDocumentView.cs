using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>One view of a document: its name, caption and the control that shows it.</summary>
	public interface IDocumentView
	{
		string Name { get; }

		string Caption { get; }

		Control Control { get; }

		bool Visible { get; set; }
	}
}
