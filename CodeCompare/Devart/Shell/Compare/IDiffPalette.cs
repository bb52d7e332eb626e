using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Colours of the difference states; changes made between BeginUpdate and EndUpdate raise
	/// Changed once.
	/// </summary>
	public interface IDiffPalette
	{
		event EventHandler Changed;

		void BeginUpdate();

		void EndUpdate();

		Color GetColor(DiffPaletteColors item);

		void SetColor(DiffPaletteColors item, Color color);
	}
}
