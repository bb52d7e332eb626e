using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>One view of a document: its name, kind and the control that shows it.</summary>
	public interface IDocumentView
	{
		string Name { get; }

		string ViewKind { get; }

		Control Control { get; }

		bool Visible { get; }
	}
}
