namespace Devart.Shell
{
	/// <summary>Colour themes of the shell.</summary>
	public enum VisualStyle
	{
		Style,
		Light,
		Blue,
		Dark,
		Wave
	}
}
