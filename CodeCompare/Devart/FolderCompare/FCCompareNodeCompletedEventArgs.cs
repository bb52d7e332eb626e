namespace Devart.FolderCompare
{
	using System;

	/// <summary>
	/// Represents comparison node completed event arguments.
	/// </summary>
	public class FCCompareNodeCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// The result of one node whose comparison has finished.
		/// </summary>
		private readonly FolderComparerResult _completedResult;

		/// <summary>
		/// Initializes a new instance of the <see cref="FCCompareNodeCompletedEventArgs"/> class.
		/// </summary>
		/// <param name="completedResult">Node compare result.</param>
		public FCCompareNodeCompletedEventArgs(FolderComparerResult completedResult)
		{
			this._completedResult = completedResult;
		}

		/// <summary>
		/// Gets the completed node compare result.
		/// </summary>
		/// <value>The completed node compare result.</value>
		public FolderComparerResult CompletedResult
		{
			get
			{
				return this._completedResult;
			}
		}
	}
}
