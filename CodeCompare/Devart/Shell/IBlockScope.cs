namespace Devart.Shell
{
	/// <summary>A range of lines: StartLine inclusive, EndLine exclusive.</summary>
	public interface IBlockScope
	{
		int StartLine { get; }

		int EndLine { get; }
	}
}
