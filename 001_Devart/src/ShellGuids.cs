using System;

/// <summary>
/// Fixed identifiers for package, editor, documents, option page and command set; they must stay
/// stable, because registrations and persisted state refer to them by value.
/// </summary>
internal static class ShellGuids
{
    public static readonly Guid PackageGuid = new Guid(StringLookup.Get(-326486258));
    public static readonly Guid EditorFactoryGuid = new Guid(StringLookup.Get(-326486181));
    public static readonly Guid CompareDocumentGuid = new Guid(StringLookup.Get(-326486168));
    public static readonly Guid FolderCompareGuid = new Guid(StringLookup.Get(-326486395));
    public static readonly Guid FileCompareGuid = new Guid(StringLookup.Get(-326486318));
    public static readonly Guid OptionPageGuid = new Guid(StringLookup.Get(-326486289));
    public static readonly Guid CommandSetGuid = new Guid(StringLookup.Get(-326486468));
}
