using System;

namespace Devart.Shell
{
	/// <summary>A window of the shell.</summary>
	public interface IWindow
	{
		string Caption { get; set; }

		void Activate();

		void Close();
	}
}
