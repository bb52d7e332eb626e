/*
 * Signature of IDiffRendererSupport.Render; the arguments carry the renderer.
 */
namespace Devart.Shell.TextCompare
{
	public delegate void RenderEventHandler(object sender, RenderEventArgs e);
}
