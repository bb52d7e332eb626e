/*
 * Holds the package and command-set identifiers as string constants for use in attributes, plus
 * the command set as a parsed Guid.
 */
using System;

namespace Devart.CodeCompare.Ipc.Vs
{
    static class GuidList
    {
        public const string GuidVsCodeCompareIpcPackageString = "f166fe7b-79a2-450a-92d8-7339424328d7";
        public const string GuidVsCodeCompareIpcPackageCmdSetString = "4391E9A3-F4B3-4ea2-81D7-76603D89C810";

        public static readonly Guid GuidVsCodeCompareIpcPackageCmdSet = new Guid(GuidVsCodeCompareIpcPackageCmdSetString);
    };
}
