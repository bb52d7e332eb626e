/*
 * Describes a property for the structure view: the base member data (name, access, type, static)
 * plus whether a getter and a setter exist, reported as ElementType.Property.
 */
namespace Devart.FileCompare
{
	/// <summary>A property and which accessors it has.</summary>
	public class PropertyDescription : MemberDescription
	{
		public PropertyDescription(string name, AccessType visibilityModifier, string propertyType, bool hasGetter, bool hasSetter, bool isStatic)
			: base(name, visibilityModifier, propertyType, isStatic)
		{
			this.HasGetter = hasGetter;
			this.HasSetter = hasSetter;
		}

		public override ElementType Type
		{
			get { return ElementType.Property; }
		}

		public bool HasGetter { get; private set; }

		public bool HasSetter { get; private set; }
	}
}
