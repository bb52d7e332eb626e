/*
 * Professional-edition features as bit flags: each member owns one bit, so a set of features
 * combines with bitwise OR, and None, zero, means no feature.
 */
using System;

namespace Devart.Shell.Compare
{
	/// <summary>Features of the professional edition, as flags.</summary>
	[Flags]
	public enum ProFeature
	{
		None = 0,
		BLLicense = 1 << 0,
		BaseVersionMergeViewAccess = 1 << 1,
		CaseSensitiveSearch = 1 << 2,
		DetectSimilarities = 1 << 3,
		DetectStructures = 1 << 4,
		FindSimilarLines = 1 << 5,
		IntraLine = 1 << 6,
		LineComparison = 1 << 7,
		Outlining = 1 << 8,
		SmartCollapsing = 1 << 9,
		StructureComparison = 1 << 10,
		SymbolComparison = 1 << 11,
		VsDifferenceExplorer = 1 << 12,
		WordComparison = 1 << 13,
		XmlSchemaDownload = 1 << 14,
	}
}
