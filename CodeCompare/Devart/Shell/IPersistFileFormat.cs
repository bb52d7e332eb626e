namespace Devart.Shell
{
	/// <summary>A document that is loaded from and saved to a file.</summary>
	public interface IPersistFileFormat
	{
	}
}
