/*
 * Describes a field by name, type, visibility, staticness and the text of its initial value.
 */
namespace Devart.FileCompare
{
	/// <summary>A field (or enum member): type, initial value, modifiers.</summary>
	public class FieldDescription : MemberDescription
	{
		public FieldDescription(string name, string fieldType, string value, AccessType visibilityModifier, bool isStatic)
			: base(name, visibilityModifier, fieldType, isStatic)
		{
			// A missing initializer is stored as an empty string, so Value is never null.
			this.Value = value ?? string.Empty;
		}

		public override ElementType Type
		{
			get { return ElementType.Field; }
		}

		public string Value { get; private set; }
	}
}
