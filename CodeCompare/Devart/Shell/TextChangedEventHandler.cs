/*
 * Signature of the event an editor raises when its text changes, passing that editor.
 */
namespace Devart.Shell
{
	public delegate void TextChangedEventHandler(ITextEditor sender, TextChangedEventArgs e);
}
