namespace Devart.Shell
{
	/// <summary>How a closing document treats unsaved changes.</summary>
	public enum SaveOptions
	{
		Prompt,
		NoPrompt,
		Save
	}
}
