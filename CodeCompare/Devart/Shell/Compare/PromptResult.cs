namespace Devart.Shell.Compare
{
	/// <summary>The answer to a Yes/No/Cancel prompt (the DialogResult codes the message service returns).</summary>
	public enum PromptResult
	{
		Cancel = 2,
		Yes = 6,
		No = 7
	}
}
