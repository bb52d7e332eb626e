/*
 * Chooses how file contents are compared; each Description attribute holds that value's display
 * text.
 */
using System.ComponentModel;

namespace Devart.FolderCompare
{
	public enum CompareContentMode
	{
		[Description( "Binary" )]
		Binary = 1,
		[Description( "Rules-based" )]
		RulesBased = 2
	}
}
