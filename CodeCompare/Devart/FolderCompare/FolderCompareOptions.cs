/*
 * Holds the settings of a folder comparison as properties that XmlSerializer can write and read.
 * Each setter reports a real change to the base class through OnOptionChanged, passing a category
 * token. Setters for which files are scanned and how contents are compared pass
 * ComparisonCriticalCategory, the hide-identical-files setter passes VisualTreeCriticalCategory,
 * and the highlighting, expansion and column setters pass no category. The three Assign methods
 * each copy one group of settings from another instance inside a BeginUpdate/EndUpdate bracket.
 * AssignInternal chains all three after the base class's own copy.
 */
#region Using directives

using System.Xml.Serialization;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  /// <summary>
  /// The field initializers below are the defaults a fresh instance starts with, for example an
  /// include filter of "*" and the rules-based content mode.
  /// </summary>
  public class FolderCompareOptions : CompareOptionsBase
  {
    #region ComparisonCriticalCategory

    /// <summary>
    /// Identity token passed to OnOptionChanged by setters whose settings affect which items are
    /// compared or how they are compared; it carries no data, so only the reference itself tells it
    /// apart from VisualTreeCriticalCategory.
    /// </summary>
    public static readonly object ComparisonCriticalCategory = new object();
    #endregion

    #region VisualTreeCriticalCategory

    /// <summary>
    /// Second identity token, passed only by the IsHideIdenticalFiles setter.
    /// </summary>
    public static readonly object VisualTreeCriticalCategory = new object();
    #endregion

    #region Constructor

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create the object before it sets
    /// properties, so the field initializers become the values for any element missing from the
    /// XML.
    /// </summary>
    public FolderCompareOptions()
    {
    }
    #endregion

    #region vars

    private bool compareSystemFiles;
    private bool compareHiddenFiles;
    private bool isHideIdenticalFiles;
    private bool isHideEmptyFolders;
    private bool isSkipFilesMoreThenBytes;
    /// <summary>
    /// Size limit in bytes, 10485760 = 10 × 1024 × 1024; the value is kept while
    /// isSkipFilesMoreThenBytes is false, so switching the flag off does not lose it.
    /// </summary>
    private long skippingFilesMoreThenBytes = 10485760;
    private bool useIncludeFileFilter = true;
    /// <summary>
    /// Each filter string is paired with a Use flag; clearing the flag leaves the string unchanged,
    /// so the pattern text survives being switched off and on again.
    /// </summary>
    private string includeFileFilter = "*";
    private bool useExcludeFileFilter = true;
    /// <summary>
    /// The defaults hold several wildcard patterns in one string, separated by semicolons.
    /// </summary>
    private string excludeFileFilter = "thumbs.db; desktop.ini; *.vspscc; *.scc";
    private bool useExcludeFolderFilter = true;
    private string excludeFolderFilter = "_vssver*; _vtmp*; *.dvcs";
    private bool compareContentIfSizesAndDatesEqual = true;
    private bool compareContentRulesBasedIgnoreCase = false;
    private bool compareContentRulesBasedIgnoreSpaces = false;
    private bool compareContentRulesBasedIgnoreLineBreaks = false;
    private bool highlightModifiedWhenCollapsed = true;
    private bool expandModifiedAutomatically = true;
    private int expandModifiedToLevel;
    private bool isShowSizeColumn;
    private bool isShowModifiedDateColumn;
    /// <summary>
    /// The three RulesBasedIgnore flags above are copied together with this mode in
    /// AssignComparisonOptions.
    /// </summary>
    private CompareContentMode compareContentMode = CompareContentMode.RulesBased;
    #endregion

    #region Properties

    /// <summary>
    /// With IsNullable = false, XmlSerializer omits a property whose value is null instead of
    /// writing an xsi:nil element; bool, long, int and enum values are never null, so this only
    /// matters for the three filter strings.
    /// </summary>
    [XmlElement(IsNullable = false)]
    public bool CompareSystemFiles
    {
      get { return compareSystemFiles; }
      set
      {
        // Each setter calls OnOptionChanged only when the value really changes: setting
        // CompareSystemFiles to true twice in a row notifies once, and assigning the current value
        // does nothing.
        if (compareSystemFiles != value)
        {
          compareSystemFiles = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }
    
    [XmlElement(IsNullable = false)]
    public bool CompareHiddenFiles
    {
      get { return compareHiddenFiles; }
      set
      {
        if (compareHiddenFiles != value)
        {
          compareHiddenFiles = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool IsSkipFilesMoreThenBytes
    {
      get { return isSkipFilesMoreThenBytes; }
      set
      {
        if (isSkipFilesMoreThenBytes != value)
        {
          isSkipFilesMoreThenBytes = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public long SkippingFilesMoreThenBytes
    {
      get { return skippingFilesMoreThenBytes; }
      set
      {
        if (skippingFilesMoreThenBytes != value)
        {
          skippingFilesMoreThenBytes = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool UseIncludeFileFilter
    {
      get { return useIncludeFileFilter; }
      set
      {
        if (useIncludeFileFilter != value)
        {
          useIncludeFileFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public string IncludeFileFilter
    {
      get { return includeFileFilter; }
      set
      {
        // String != compares text, so assigning a different string instance with the same
        // characters does not notify.
        if (includeFileFilter != value)
        {
          includeFileFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool UseExcludeFileFilter
    {
      get { return useExcludeFileFilter; }
      set
      {
        if (useExcludeFileFilter != value)
        {
          useExcludeFileFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public string ExcludeFileFilter
    {
      get { return excludeFileFilter; }
      set
      {
        if (excludeFileFilter != value)
        {
          excludeFileFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool UseExcludeFolderFilter
    {
      get { return useExcludeFolderFilter; }
      set
      {
        if (useExcludeFolderFilter != value)
        {
          useExcludeFolderFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public string ExcludeFolderFilter
    {
      get { return excludeFolderFilter; }
      set
      {
        if (excludeFolderFilter != value)
        {
          excludeFolderFilter = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }
    
    [XmlElement(IsNullable = false)]
    public bool CompareContentIfSizesAndDatesEqual
    {
      get { return compareContentIfSizesAndDatesEqual; }
      set
      {
        if (compareContentIfSizesAndDatesEqual != value)
        {
          compareContentIfSizesAndDatesEqual = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }
    
    [XmlElement(IsNullable = false)]
    public CompareContentMode CompareContentMode
    {
      get { return compareContentMode; }
      set
      {
        if (compareContentMode != value)
        {
          compareContentMode = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool CompareContentRulesBasedIgnoreCase
    {
      get { return compareContentRulesBasedIgnoreCase; }
      set
      {
        if (compareContentRulesBasedIgnoreCase != value)
        {
          compareContentRulesBasedIgnoreCase = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool CompareContentRulesBasedIgnoreSpaces
    {
      get { return compareContentRulesBasedIgnoreSpaces; }
      set
      {
        if (compareContentRulesBasedIgnoreSpaces != value)
        {
          compareContentRulesBasedIgnoreSpaces = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool CompareContentRulesBasedIgnoreLineBreaks
    {
      get { return compareContentRulesBasedIgnoreLineBreaks; }
      set
      {
        if (compareContentRulesBasedIgnoreLineBreaks != value)
        {
          compareContentRulesBasedIgnoreLineBreaks = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool HighlightModifiedWhenCollapsed
    {
      get { return highlightModifiedWhenCollapsed; }
      set
      {
        if (highlightModifiedWhenCollapsed != value)
        {
          highlightModifiedWhenCollapsed = value;
          // Display-only settings call OnOptionChanged with no category argument, unlike the
          // filter and comparison setters.
          OnOptionChanged();
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool ExpandModifiedAutomatically
    {
      get { return expandModifiedAutomatically; }
      set
      {
        if (expandModifiedAutomatically != value)
        {
          expandModifiedAutomatically = value;
          OnOptionChanged();
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public int ExpandModifiedToLevel
    {
      get { return expandModifiedToLevel; }
      set
      {
        if (expandModifiedToLevel != value)
        {
          expandModifiedToLevel = value;
          OnOptionChanged();
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool IsHideIdenticalFiles
    {
      get { return isHideIdenticalFiles; }
      set
      {
        if (isHideIdenticalFiles != value)
        {
          isHideIdenticalFiles = value;
          // Hiding identical files reports the visual-tree token, while IsHideEmptyFolders below
          // reports the comparison token.
          OnOptionChanged(VisualTreeCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool IsHideEmptyFolders
    {
      get { return isHideEmptyFolders; }
      set
      {
        if (isHideEmptyFolders != value)
        {
          isHideEmptyFolders = value;
          OnOptionChanged(ComparisonCriticalCategory);
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool IsShowSizeColumn
    {
      get { return isShowSizeColumn; }
      set
      {
        if (isShowSizeColumn != value)
        {
          isShowSizeColumn = value;
          OnOptionChanged();
        }
      }
    }

    [XmlElement(IsNullable = false)]
    public bool IsShowModifiedDateColumn
    {
      get { return isShowModifiedDateColumn; }
      set
      {
        if (isShowModifiedDateColumn != value)
        {
          isShowModifiedDateColumn = value;
          OnOptionChanged();
        }
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Copies the scan and filter settings from fco. fco must not be null: a null argument throws
    /// NullReferenceException on the first read, after BeginUpdate, and the finally block still
    /// calls EndUpdate.
    /// </summary>
    public void AssignFilterOptions(FolderCompareOptions fco)
    {
      // The try/finally keeps BeginUpdate and EndUpdate paired even if one of the setters throws.
      BeginUpdate();
      try
      {
        CompareHiddenFiles = fco.CompareHiddenFiles;
        CompareSystemFiles = fco.CompareSystemFiles;
        IsSkipFilesMoreThenBytes = fco.IsSkipFilesMoreThenBytes;
        // The flag is copied before the limit; each setter still calls OnOptionChanged on its own,
        // inside the same bracket.
        SkippingFilesMoreThenBytes = fco.SkippingFilesMoreThenBytes;
        ExcludeFileFilter = fco.ExcludeFileFilter;
        ExcludeFolderFilter = fco.ExcludeFolderFilter;
        IncludeFileFilter = fco.IncludeFileFilter;
        UseExcludeFileFilter = fco.UseExcludeFileFilter;
        UseExcludeFolderFilter = fco.UseExcludeFolderFilter;
        UseIncludeFileFilter = fco.UseIncludeFileFilter;
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>
    /// Copies the content comparison settings: whether to compare contents when size and date
    /// match, the mode, and the three rules-based ignore flags.
    /// </summary>
    public void AssignComparisonOptions(FolderCompareOptions fco)
    {
      BeginUpdate();
      try
      {
        CompareContentIfSizesAndDatesEqual = fco.CompareContentIfSizesAndDatesEqual;
        CompareContentMode = fco.CompareContentMode;
        CompareContentRulesBasedIgnoreCase = fco.CompareContentRulesBasedIgnoreCase;
        CompareContentRulesBasedIgnoreSpaces = fco.CompareContentRulesBasedIgnoreSpaces;
        CompareContentRulesBasedIgnoreLineBreaks = fco.CompareContentRulesBasedIgnoreLineBreaks;
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>
    /// IsHideEmptyFolders is copied here with the display settings, but its setter reports the
    /// comparison token, so a misc copy can still raise that category.
    /// </summary>
    public void AssignMiscOptions(FolderCompareOptions fco)
    {
      BeginUpdate();
      try
      {
        HighlightModifiedWhenCollapsed = fco.HighlightModifiedWhenCollapsed;
        ExpandModifiedAutomatically = fco.ExpandModifiedAutomatically;
        ExpandModifiedToLevel = fco.ExpandModifiedToLevel;
        IsHideIdenticalFiles = fco.IsHideIdenticalFiles;
        IsHideEmptyFolders = fco.IsHideEmptyFolders;
        IsShowModifiedDateColumn = fco.IsShowModifiedDateColumn;
        IsShowSizeColumn = fco.IsShowSizeColumn;
      }
      finally
      {
        EndUpdate();
      }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Runs the base copy first, then the three group copies. If other is not a
    /// FolderCompareOptions, including null, nothing runs after base.AssignInternal.
    /// </summary>
    protected override void AssignInternal(CompareOptionsBase other)
    {
      base.AssignInternal(other);
      FolderCompareOptions fco = other as FolderCompareOptions;
      if (fco != null)
      {
        // The groups are copied in filter, comparison, misc order, and each copy opens its own
        // BeginUpdate/EndUpdate bracket.
        AssignFilterOptions(fco);
        AssignComparisonOptions(fco);
        AssignMiscOptions(fco);
      }
    }
    #endregion
  }
}
