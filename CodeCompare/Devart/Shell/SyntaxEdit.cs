using System;
using Devart.Shell.TextEditor;

namespace Devart.Shell
{
	/// <summary>The text editor control of the shell; new texts end their lines with DefaultEOL.</summary>
	public class SyntaxEdit : TextEditControl
	{
		public static readonly string DefaultEOL = Environment.NewLine;
	}
}
