namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Slot of a compared text: the first (left), second (right) and third (base) file, and a
	/// fourth slot for an extra base pane.
	/// </summary>
	public enum UnitIndex
	{
		None = 0,
		Left = 1,
		Right = 2,
		Base = 3,
		Forth = 4
	}
}
