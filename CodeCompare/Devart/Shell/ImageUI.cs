namespace Devart.Shell
{
	/// <summary>Images of the shell's UI.</summary>
	public enum ImageUI
	{
		CppFile
	}
}
