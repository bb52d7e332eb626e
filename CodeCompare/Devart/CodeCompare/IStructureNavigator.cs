using System;
using System.Windows.Forms;

namespace Devart.CodeCompare
{
	/// <summary>The structure navigator of a file comparison, shown in its tool window.</summary>
	public interface IStructureNavigator : IDisposable
	{
		Control Control { get; }

		bool Suppressed { get; set; }
	}
}
