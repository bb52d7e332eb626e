using System;

namespace Devart.Shell.Compare
{
	/// <summary>Sent when a comparison closes: the file chosen as the merge result, if any.</summary>
	public class CodeCompareCloseEventArgs : EventArgs
	{
		public CodeCompareCloseEventArgs()
			: this(null)
		{
		}

		public CodeCompareCloseEventArgs(string resultFilePath)
		{
			this.ResultFilePath = resultFilePath;
		}

		public string ResultFilePath { get; private set; }
	}
}
