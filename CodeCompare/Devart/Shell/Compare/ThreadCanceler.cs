using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Lets a long structure comparison stop early: a thread asks for it with Cancel, the work
	/// calls CheckCancel at each step and ends with OperationCanceledException.
	/// </summary>
	public static class ThreadCanceler
	{
		[ThreadStatic]
		private static bool cancelRequested;

		public static void CheckCancel()
		{
			if (cancelRequested)
			{
				cancelRequested = false;
				throw new OperationCanceledException();
			}
		}
	}
}
