/*
 * Holds the shell's fixed GUIDs, each converted by StringLookup.GuidOf from a looked-up string. As
 * static readonly fields they are computed once, when the class is first used, and cannot be
 * reassigned.
 */
using System;

internal static class ShellGuids
{
    public static readonly Guid PackageGuid = StringLookup.GuidOf(StringLookup.Get(-326486258));
    public static readonly Guid EditorFactoryGuid = StringLookup.GuidOf(StringLookup.Get(-326486181));
    public static readonly Guid CompareDocumentGuid = StringLookup.GuidOf(StringLookup.Get(-326486168));
    public static readonly Guid FolderCompareGuid = StringLookup.GuidOf(StringLookup.Get(-326486395));
    public static readonly Guid FileCompareGuid = StringLookup.GuidOf(StringLookup.Get(-326486318));
    public static readonly Guid OptionPageGuid = StringLookup.GuidOf(StringLookup.Get(-326486289));
    public static readonly Guid CommandSetGuid = StringLookup.GuidOf(StringLookup.Get(-326486468));
}
