/*
 * Describes a namespace by name and body start line only; it derives straight from the element
 * base, with no visibility or type.
 */
namespace Devart.FileCompare
{
	/// <summary>A namespace; its body starts at BodyStartLine.</summary>
	public class NamespaceDescription : ElementDescriptionBase, IBodyContainer
	{
		public NamespaceDescription(string name, int bodyStartLine)
			: base(name)
		{
			this.BodyStartLine = bodyStartLine;
		}

		public override ElementType Type
		{
			get { return ElementType.Namespace; }
		}

		public int BodyStartLine { get; set; }
	}
}
