/*
 * Describes a delegate type as a method description whose static, virtual, abstract and override
 * flags are all false, while reporting the Delegate kind.
 */
using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>A delegate type.</summary>
	public class DelegateDescription : MethodDescription
	{
		public DelegateDescription(string name, AccessType visibilityModifier, string returnType, List<Parameter> parameters)
			: base(name, visibilityModifier, returnType, parameters, false, false, false, false)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Delegate; }
		}
	}
}
