using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.TextCompare
{
	/// <summary>Makes the compared side's editor out of a Visual Studio document frame.</summary>
	public interface IVsTextEditorFactory
	{
		ITextEditorEx WrapTextEditor(IServiceProvider serviceProvider, IVsWindowFrame docFrame);
	}
}
