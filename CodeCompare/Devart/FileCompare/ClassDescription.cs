/*
 * Describes a class as an InterfaceDescription that also records whether the class is abstract or
 * static.
 */
using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>A class: an interface-like type that may be abstract or static.</summary>
	public class ClassDescription : InterfaceDescription
	{
		private readonly bool isAbstract;
		private readonly bool isStatic;

		/// <summary>
		/// A null base type list becomes an empty list, so the base description never gets null.
		/// </summary>
		public ClassDescription(string name, AccessType visibilityModifier, List<string> baseTypes, bool isAbstract, int bodyStartLine, bool isStatic)
			: base(name, visibilityModifier, baseTypes ?? new List<string>(), bodyStartLine)
		{
			this.isAbstract = isAbstract;
			this.isStatic = isStatic;
		}

		public override ElementType Type
		{
			get { return ElementType.Class; }
		}

		public bool IsAbstract
		{
			get { return this.isAbstract; }
		}

		/// <summary>
		/// This override reports the static flag given to the constructor.
		/// </summary>
		public override bool IsStatic
		{
			get { return this.isStatic; }
		}
	}
}
