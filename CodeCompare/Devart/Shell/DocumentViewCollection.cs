using System.Collections.ObjectModel;

namespace Devart.Shell
{
	/// <summary>The views of a document, by position or by name.</summary>
	public sealed class DocumentViewCollection : Collection<IDocumentView>
	{
		public IDocumentView this[string name]
		{
			get
			{
				foreach (IDocumentView view in this)
				{
					if (view.Name == name)
						return view;
				}
				return null;
			}
		}
	}
}
