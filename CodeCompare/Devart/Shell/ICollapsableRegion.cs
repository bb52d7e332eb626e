namespace Devart.Shell
{
	/// <summary>An outlining region of an editor that can be collapsed and expanded.</summary>
	public interface ICollapsableRegion
	{
		TextSpan Span { get; }

		bool IsCollapsed { get; set; }
	}
}
