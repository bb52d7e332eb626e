using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>
	/// Links between the elements of two structure trees, looked up from either side.
	/// </summary>
	public class CodeElementMap
	{
		private readonly Dictionary<CodeElement, CodeElement> forward;
		private readonly Dictionary<CodeElement, CodeElement> backward = new Dictionary<CodeElement, CodeElement>();

		public CodeElementMap(Dictionary<CodeElement, CodeElement> map)
		{
			this.forward = map;
			foreach (KeyValuePair<CodeElement, CodeElement> pair in map)
				if (pair.Value != null)
					this.backward[pair.Value] = pair.Key;
		}

		public int MappedElementCount
		{
			get { return this.forward.Count; }
		}

		/// <summary>The linked element of the other tree; isSource tells which tree the element is from.</summary>
		public CodeElement GetMappedElement(CodeElement element, bool isSource)
		{
			CodeElement mapped;
			if (element == null)
				return null;
			return (isSource ? this.forward : this.backward).TryGetValue(element, out mapped) ? mapped : null;
		}
	}
}
