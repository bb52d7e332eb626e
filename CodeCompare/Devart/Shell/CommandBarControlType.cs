namespace Devart.Shell
{
	/// <summary>Kinds of controls placed on command bars.</summary>
	public enum CommandBarControlType
	{
		Button,
		SplitButton,
		ComboBox
	}
}
