using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A comparison has closed; ResultFilePath is the file it saved as its result, if any.
	/// </summary>
	public class CodeCompareCloseEventArgs : EventArgs
	{
		public CodeCompareCloseEventArgs()
		{
		}

		public CodeCompareCloseEventArgs(string resultFilePath)
		{
			this.ResultFilePath = resultFilePath;
		}

		public string ResultFilePath { get; private set; }
	}
}
