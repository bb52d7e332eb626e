/*
 * Holds the studio module GUID, built once from a string lookup.
 */
using System;

/// <summary>Studio identifiers.</summary>
internal static class StudioGuids
{
	public static readonly Guid StudioModuleGuid = StringLookup.GuidOf(StringLookup.hn(-326487780));
}
