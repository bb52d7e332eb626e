/*
 * Describes the whole file as the root element, reported as ElementType.Root.
 */
namespace Devart.FileCompare
{
	/// <summary>The whole file.</summary>
	public class RootDescription : ElementDescriptionBase
	{
		public RootDescription(string name)
			: base(name)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Root; }
		}
	}
}
