using System;

namespace Devart.Shell
{
	/// <summary>An operation was given up; callers treat it as a cancel, not as an error.</summary>
	[Serializable]
	public class OperationAbortedException : Exception
	{
		public OperationAbortedException()
			: base("The operation was aborted.")
		{
		}
	}
}
