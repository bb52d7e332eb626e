/*
 * A warning that carries the given text and always reports itself as critical.
 */
using Devart.CodeCompare;

namespace Devart.FileCompare
{
	public class StructureWarning : Warning
	{
			public StructureWarning(string text)
				: base(text)
			{
			}
		
		public override bool IsCritical
		{
			get { return true; }
		}
	}
}
