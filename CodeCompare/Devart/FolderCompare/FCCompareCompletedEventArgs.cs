namespace Devart.FolderCompare
{
	using System;

	/// <summary>
	/// Represents compare completed event arguments.
	/// </summary>
	public class FCCompareCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// The root of a finished comparison, passed on as received.
		/// </summary>
		private readonly FolderComparerResult _rootElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="FCCompareCompletedEventArgs"/> class.
		/// </summary>
		/// <param name="rootElement">Comparison root.</param>
		public FCCompareCompletedEventArgs(FolderComparerResult rootElement)
		{
			this._rootElement = rootElement;
		}

		/// <summary>
		/// Gets the comparison root element.
		/// </summary>
		/// <value>The comparison root element.</value>
		public FolderComparerResult Root
		{
			get
			{
				return this._rootElement;
			}
		}
	}
}
