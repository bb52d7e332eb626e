/*
 * Holds integer command identifiers in three static classes: general Code Compare commands grouped
 * by area (compare entry points, toolbar, options and help, windows, symbol navigation, Diff
 * Explorer, file extensions, merge dialog), the commands of a single file comparison, and the
 * commands of a folder comparison. The numbers overlap between the classes. For example, 0x0100 is
 * NewCodeCompare, FileCompareVsCommandID.NextChange and FolderCompareVsCommandID.Compare, so a
 * value names a command only together with the class it was taken from. The values are hexadecimal
 * and leave gaps, so no ID should be derived from another by adding an offset.
 */
namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// General commands. Most sit in 0x01xx, and each area starts on its own step of 0x10 (0x0100,
  /// 0x0110, 0x0120, 0x0130, 0x0150, 0x0160, 0x0170, 0x0190).
  /// </summary>
  internal static class CodeCompareVsCommandID
  {
    /// <summary>
    /// Lies outside the 0x01xx range used by the other entries of this class.
    /// </summary>
    public const int StructureNavigationToolbar = 0x5000;
    public const int NewCodeCompare = 0x0100;
    public const int NewCodeCompareFromExistent = 0x0101;
    public const int CompareWithThisDocument = 0x0102;
    public const int NewFolderCompare = 0x0103;
    public const int CodeCompare = 0x0104;
    public const int FolderCompare = 0x0105;
    public const int CodeCompareFromExistentToolsMenu = 0x0106;

    // Toolbar Commands
    public const int SmartCollapse = 0x0110;
    public const int ShowDiffExplorer = 0x0111;
    public const int SwapLeftRight = 0x0112;
    public const int SwapLeftCenter = 0x0113;
    public const int SwapRightCenter = 0x0114;
    public const int StartRefresh = 0x0115;

    // Options & Help
    public const int ShowOptions = 0x0120;
    /// <summary>
    /// Written without the leading zero; 0x121 is the same value as 0x0121.
    /// </summary>
    public const int ShowHelp = 0x121;
    public const int ShowAbout = 0x0122;
    public const int ShowFeedback = 0x0123;
    public const int CheckForUpdates = 0x0124;
    public const int GoPro = 0x0125;
    public const int RegisterProduct = 0x0126;

    // Windows
    public const int ActivateFirst = 0x130;
    public const int ActivateSecond = 0x131;
    public const int ActivateThird = 0x132;
    public const int ActivateFirstPath = 0x133;
    public const int ActivateSecondPath = 0x134;
    public const int ActivateThirdPath = 0x135;

    // Symbol Navigation
    public const int SNHideIdenticalMembers = 0x150;
    public const int SNSortByTypeAndAlphabetical = 0x0151;

    // DiffExplorer
    public const int CopyToLeft = 0x160;
    public const int CopyToRight = 0x161;
    public const int CopyAllToLeft = 0x0162;
    public const int CopyAllToRight = 0x0163;
    public const int CopyFileToLeft = 0x0164;
    public const int CopyFileToRight = 0x0165;
    public const int CopyAllFilesToLeft = 0x0166;
    public const int CopyAllFilesToRight = 0x0167;

    // File Extensions
    public const int FileExtensionCSharp = 0x0170;
    public const int FileExtensionCpp = 0x0171;
    public const int FileExtensionHTML = 0x0172;
    public const int FileExtensionText = 0x0173;
    public const int FileExtensionVB = 0x0174;
    public const int FileExtensionXML = 0x0175;
    public const int FileExtensionAssembler = 0x0176;
    public const int FileExtensionPascal = 0x0177;
    public const int FileExtensionPHP = 0x0178;
    public const int FileExtensionPython = 0x0179;
    /// <summary>
    /// In hexadecimal, 0x180 comes after 0x179 only past 0x17A through 0x17F, which no constant
    /// here uses; the extension IDs run 0x0170 to 0x0179 and then 0x0180 to 0x0182.
    /// </summary>
    public const int FileExtensionSQL = 0x180;
    public const int FileExtensionJavaScript = 0x181;
    public const int FileExtensionTypeScript = 0x182;

    // MergeDialog
    public const int AcceptResult = 0x0190;
    public const int AcceptTheirs = 0x0191;
    public const int AcceptMine = 0x0192;
    public const int AcceptBase = 0x0193;
    public const int CycleInputFocusByTab = 0x0194;
  }

  /// <summary>
  /// Commands inside one file comparison: change and conflict navigation, ignore options, symbol
  /// comparison modes, opening the compared files, block insertion and removal, and view layouts.
  /// </summary>
  internal static class FileCompareVsCommandID
  {
    /// <summary>
    /// Sits far above the 0x01xx range of the other entries of this class.
    /// </summary>
    public const int SymbolComparisonMenuController = 0x2200;
    public const int NextChange = 0x0100;
    public const int PreviousChange = 0x0101;
    public const int SynchronizeScrollbars = 0x0102;
    public const int StructureComparison = 0x0103;
    public const int NextConflict = 0x0104;
    public const int PreviousConflict = 0x0105;
    public const int IgnoreWhitespaces = 0x0106;
    public const int IgnoreComments = 0x0107;
    public const int IgnoreLineBreaks = 0x0108;
    public const int IgnoreCase = 0x0109;
    public const int SimilarLinesDetection = 0x010A;
    /// <summary>
    /// After 0x010A the next value is 0x0110; 0x010B to 0x010F are unused.
    /// </summary>
    public const int SymbolComparisonBySymbols = 0x0110;
    public const int SymbolComparisonByWords = 0x0111;
    public const int FileExtension = 0x0112;
    public const int FileExtensionList = 0x0113;
    public const int SymbolComparisonByLine = 0x0114;
    public const int OpenFirstFile = 0x0115;
    public const int OpenSecondFile = 0x0116;
    public const int OpenThirdFile = 0x0117;
    /// <summary>
    /// 0x0118 to 0x0121 are unused between OpenThirdFile and this block.
    /// </summary>
    public const int InsertBeforeToLeft = 0x0122;
    public const int InsertBeforeToRight = 0x0123;
    public const int InsertAfterToLeft = 0x0124;
    public const int InsertAfterToRight = 0x0125;
    public const int RemoveCurrentBlock = 0x0126;
    /// <summary>
    /// View mode and layout commands form a separate block starting at 0x0140.
    /// </summary>
    public const int LeftCenterRightViewMode = 0x0140;
    public const int CenterRightViewMode = 0x0141;
    public const int LeftCenterViewMode = 0x0142;
    public const int LeftRightViewMode = 0x0143;
    public const int LeftRightBottomViewMode = 0x0144;
    public const int UseBaseFile = 0x0145;
    public const int HorizontalLayout = 0x0146;
  }

  /// <summary>
  /// Commands of a folder comparison view; their values overlap with those of the other two
  /// classes.
  /// </summary>
  internal static class FolderCompareVsCommandID
  {
    public const int Compare = 0x0100;
    public const int CopyPath = 0x0101;
    public const int Delete = 0x0102;
    public const int ShowDateColumn = 0x0103;
    public const int ShowSizeColumn = 0x0104;
    public const int ShowNameColumn = 0x0105;
    /// <summary>
    /// 0x0106 has no constant in this class.
    /// </summary>
    public const int OpenInExplorer = 0x0107;
    public const int Refresh = 0x0108;
    public const int RefreshSelected = 0x0109;
    /// <summary>
    /// Follows 0x0109 as 0x0110, which leaves 0x010A to 0x010F unused.
    /// </summary>
    public const int Rename = 0x0110;
    public const int CreateFolder = 0x0111;
    public const int CollapseAll = 0x0112;
    public const int ExpandAll = 0x0113;
    public const int HideIdenticalFiles = 0x0119;
    public const int HideEmptyFolders = 0x0120;
    public const int NextChange = 0x0121;
    public const int PreviousChange = 0x0122;
    public const int CopyToFolder = 0x0123;
    public const int SelectAdded = 0x0124;
    public const int SelectRemoved = 0x0125;
    public const int SelectModified = 0x0126;
    public const int InvertSelection = 0x0127;
    public const int SelectAll = 0x0128;
    public const int OpenFirstFolder = 0x0129;
    /// <summary>
    /// 0x0130 is seven above OpenFirstFolder's 0x0129.
    /// </summary>
    public const int OpenSecondFolder = 0x0130;
  }
}
