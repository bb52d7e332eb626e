/*
 * Describes a type definition: an OtherDescription whose Type reports TypeDef.
 */
namespace Devart.FileCompare
{
	public class TypeDefDescription : OtherDescription
	{
		public TypeDefDescription(string elementName) : base(elementName)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.TypeDef; }
		}
	}
}
