/*
 * Describes a method for matching between two code trees. Its display name lists parameter types,
 * so overloads read apart, and its relevance adds parameter agreement to the base name score.
 */
using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>A method: return type, parameters and modifiers; overloads are told apart by parameters.</summary>
	public class MethodDescription : MemberDescription
	{
		private readonly List<Parameter> parameters;

		public MethodDescription(string name, AccessType visibilityModifier, string returnType, List<Parameter> parameters, bool isStatic, bool isVirtual, bool isAbstract, bool isOverride)
			: base(name, visibilityModifier, returnType, isStatic)
		{
			// A null list becomes empty, so DisplayName and GetRelevance iterate without null
			// checks.
			this.parameters = parameters ?? new List<Parameter>();
			this.IsVirtual = isVirtual;
			this.IsAbstract = isAbstract;
			this.IsOverride = isOverride;
		}

		public override ElementType Type
		{
			get { return ElementType.Method; }
		}

		public IList<Parameter> Parameters
		{
			get { return this.parameters; }
		}

		public bool IsVirtual { get; private set; }

		public bool IsAbstract { get; private set; }

		public bool IsOverride { get; private set; }

		public override string DisplayName
		{
			// Each parameter shows its type, or its name when the type text is empty; for example,
			// Add(int, string).
			get { return Name + "(" + string.Join(", ", this.parameters.ConvertAll(p => p.Type.Length > 0 ? p.Type : p.Name).ToArray()) + ")"; }
		}

		/// <summary>Each parameter type matching at the same position adds 3, the same count 2.</summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			// Example: same name and two parameters each, first types equal: 11 + 2 + 3 = 16. A
			// score of 0 from another kind stays 0.
			int result = base.GetRelevance(other);
			MethodDescription method = other as MethodDescription;
			if (result > 0 && method != null)
			{
				if (method.parameters.Count == this.parameters.Count)
					result += 2;
				// Only positions present in both lists are compared, so extra parameters add
				// nothing.
				for (int i = 0; i < this.parameters.Count && i < method.parameters.Count; i++)
					if (this.parameters[i].Type == method.parameters[i].Type)
						result += 3;
			}
			return result;
		}
	}
}
