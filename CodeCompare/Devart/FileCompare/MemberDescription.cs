/*
 * Holds a member's access, static flag and type, storing a null type as empty. It raises the base
 * relevance of members of the same kind by 2 for equal access and 2 for equal type.
 */
namespace Devart.FileCompare
{
	/// <summary>
	/// A member with access and static modifiers and a type; matching members of the same access
	/// and type are more relevant.
	/// </summary>
	public abstract class MemberDescription : ElementDescriptionBase, IModifierableElement
	{
		private readonly AccessType visibilityModifier;
		private readonly bool isStatic;
		private readonly string memberType;

		protected MemberDescription(string name, AccessType visibilityModifier, string memberType, bool isStatic)
			: base(name)
		{
			this.visibilityModifier = visibilityModifier;
			this.memberType = memberType ?? string.Empty;
			this.isStatic = isStatic;
		}

		public AccessType VisibilityModifier
		{
			get { return this.visibilityModifier; }
		}

		public bool IsStatic
		{
			get { return this.isStatic; }
		}

		public string MemberType
		{
			get { return this.memberType; }
		}

		public override int GetRelevance(ElementDescriptionBase other)
		{
			int result = base.GetRelevance(other);
			MemberDescription member = other as MemberDescription;
			// A different kind stays 0. A same-named member with equal access and type scores 11 +
			// 2 + 2 = 15, and a differently named one scores 1 + 2 + 2 = 5.
			if (result > 0 && member != null)
			{
				if (member.visibilityModifier == this.visibilityModifier)
					result += 2;
				if (member.memberType == this.memberType)
					result += 2;
			}
			return result;
		}
	}
}
