using System.Drawing;

namespace Devart.Shell
{
	/// <summary>The status bar: a text and a progress animation.</summary>
	public interface IStatusBarService
	{
		string Text { get; }

		Image Animation { get; set; }

		void SetText(string text);
	}
}
