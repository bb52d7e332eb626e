namespace Devart.FolderCompare
{
	using Devart.Common.IoC;
	using Devart.Shell.Compare;

	/// <summary>
	/// Represents Expand all action.
	/// </summary>
	public class ExpandAllAction : IAction, ICaptionProvider
	{
		private readonly FolderCompareControl _compareControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandAllAction"/> class.
		/// </summary>
		/// <param name="compareControl">The compare control.</param>
		public ExpandAllAction(FolderCompareControl compareControl)
		{
			this._compareControl = compareControl;
		}

		#region IAction Members

		/// <summary>
		/// Gets a value indicating whether this <see cref="ExpandAllAction"/> is enabled.
		/// </summary>
		/// <value><b>true</b> if enabled; otherwise, <b>false</b>.</value>
		public bool Enabled
		{
			get
			{
				// Needs a non-empty current result and no filling in progress.
				return this._compareControl.CompareResult != null && this._compareControl.CompareResult.Count > 0 &&
					!this._compareControl.IsBusy;
			}
		}

		/// <summary>
		/// Gets the description of the action.
		/// </summary>
		/// <value>The description of the action.</value>
		public string Description
		{
			get
			{
				return Strings.ExpandAllDescription;
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns><b>true</b> if action has been successfully executed; otherwise, <b>false</b>.</returns>
		public bool Execute(params object[] args)
		{
			this._compareControl.Controller.ExpandAllInActiveSource();
			return true;
		}
		#endregion

		#region ICaptionProvider Members

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value>The caption.</value>
		public string Caption
		{
			get
			{
				return Strings.ExpandAllCaption;
			}
		}
		#endregion
	}
}
