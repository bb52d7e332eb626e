using System;
using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Holds the editor of one compare pane; the pane places it with SetParent.
	/// </summary>
	public interface IComparableHost : IDisposable
	{
		ITextEditorEx GetEditor();

		void SetParent(IServiceProvider serviceProvider, Control parent);
	}
}
