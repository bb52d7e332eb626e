/*
 * Describes an enumeration by name, visibility and the line its body starts at; it passes an empty
 * type to its base and is never static.
 */
namespace Devart.FileCompare
{
	/// <summary>An enumeration; its members start at BodyStartLine.</summary>
	public class EnumDescription : MemberDescription, IBodyContainer
	{
		public EnumDescription(string name, AccessType visibilityModifier, int bodyStartLine)
			: base(name, visibilityModifier, string.Empty, false)
		{
			this.BodyStartLine = bodyStartLine;
		}

		public override ElementType Type
		{
			get { return ElementType.Enum; }
		}

		public int BodyStartLine { get; set; }
	}
}
