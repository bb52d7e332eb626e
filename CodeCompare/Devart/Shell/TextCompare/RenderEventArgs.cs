using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>Carries the renderer a host draws its diff marks with.</summary>
	public class RenderEventArgs : EventArgs
	{
		public RenderEventArgs(IDiffEditorRenderer renderer)
		{
			this.Renderer = renderer;
		}

		public IDiffEditorRenderer Renderer { get; private set; }
	}
}
