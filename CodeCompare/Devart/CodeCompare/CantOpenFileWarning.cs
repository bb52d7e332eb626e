namespace Devart.CodeCompare
{
	/// <summary>The pane could not open its file.</summary>
	public class CantOpenFileWarning : Warning
	{
		public CantOpenFileWarning()
			: base("The file cannot be opened.")
		{
		}

		public override bool IsCritical
		{
			get { return true; }
		}
	}
}
