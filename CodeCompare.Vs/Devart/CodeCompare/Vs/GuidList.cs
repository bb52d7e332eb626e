/*
 * Central table of the GUIDs that the Visual Studio integration uses for the package, its command
 * sets, compare editors and UI contexts; some are also kept as const strings, because a Guid
 * cannot be a compile-time constant.
 */
using System;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Helper class that stores all GUIDs used across VS integration.
    /// </summary>
    internal static class GuidList
    {
        public const string GuidFileCompareUIContextString = "2B7BC426-6E8F-46f4-A50A-E579BAE56658";
        public const string GuidFolderCompareUIContextString = "0E6699AC-F74F-4411-B2E1-31E435F158B3";
        public const string GuidCodeMergingUIContextString = "4949D0DC-66D0-410D-A255-46704FF1FC82";
        public const string SolutionExplorerGuidString = "3ae79031-e1bc-11d0-8f78-00a0c9110057";

        /// <summary>
        /// Each Guid built from a string is parsed once, during static initialization, so a
        /// malformed string would make the first access to GuidList throw a
        /// TypeInitializationException.
        /// </summary>
        public static readonly Guid SolutionExplorerGuid = new Guid(SolutionExplorerGuidString);
        public static readonly Guid GuidStandardCommandSet12 = new Guid("2a8866dc-7bde-4dc8-a360-a60679534384");

        /// <summary>
        /// Read from the GuidAttribute on VsCodeComparePackage through Type.GUID, so this value
        /// matches whatever GUID the package class declares.
        /// </summary>
        public static readonly Guid GuidCodeComparePkg = typeof(VsCodeComparePackage).GUID;
        public static readonly Guid GuidCodeCompareCmdSet = new Guid("439E859A-722D-458a-8EF8-B9FC71D97A97");

        public static readonly Guid GuidFileCompareUIContext = new Guid(GuidFileCompareUIContextString);
        public static readonly Guid GuidFileCompareEditor = new Guid("F4708DE1-D21E-425c-9558-4EAC1DE4EA25");
        public static readonly Guid GuidFileCompareCmdSet = new Guid("A615F751-4B6B-4ffc-ACB6-B8E5D0AFCEC9");

        public static readonly Guid GuidFolderCompareUIContext = new Guid(GuidFolderCompareUIContextString);
        public static readonly Guid GuidFolderCompareEditor = new Guid("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6");
        public static readonly Guid GuidFolderCompareCmdSet = new Guid("4C2FBFA4-750F-430c-ACD5-8D5A3083B56B");

        public static readonly Guid GuidCodeMergingUIContext = new Guid(GuidCodeMergingUIContextString);
    }
}
