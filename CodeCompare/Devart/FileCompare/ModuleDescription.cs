/*
 * Describes a module with the same data as a class description, passed straight to its base; it
 * differs only in reporting the Module kind.
 */
using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>A Visual Basic module.</summary>
	public class ModuleDescription : ClassDescription
	{
		public ModuleDescription(string name, AccessType visibilityModifier, List<string> baseTypes, bool isAbstract, int bodyStartLine, bool isStatic)
			: base(name, visibilityModifier, baseTypes, isAbstract, bodyStartLine, isStatic)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Module; }
		}
	}
}
