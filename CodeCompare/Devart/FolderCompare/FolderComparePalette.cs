/*
 * Keeps one shared set of row colours for the folder comparison view. UpdateColors reads them from
 * a ColorProvider, GetBackgroundColor and GetForegroundColor pick one for each row's state and
 * selection, and the IDiffPalette members store the three diff colours and raise Changed.
 * Begin/EndUpdate nest through a counter, so Changed fires once, when the outermost bracket closes
 * after at least one colour actually changed.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  /// <summary>
  /// Single shared palette. The three diff colours live in the dictionary and can be changed
  /// through IDiffPalette; UpdateColors takes them and the other colours from a ColorProvider.
  /// </summary>
  public class FolderComparePalette : IDiffPalette, IDiffPaletteEx
  {
    #region Private members

    /// <summary>
    /// Nesting depth of BeginUpdate calls; changed records a real colour change made while the
    /// depth was above zero.
    /// </summary>
    private int updateCount = 0;
    private bool changed = false;
    private readonly Dictionary<DiffPaletteColors, Color> colors = new Dictionary<DiffPaletteColors, Color>() 
{ 
{ DiffPaletteColors.Modified, DefaultColors.DefaultModifiedBlockColor},
{ DiffPaletteColors.New, DefaultColors.DefaultNewBlockColor},
{ DiffPaletteColors.Missing, DefaultColors.DefaultMissingBlockColor}
};

    private readonly Color redColor = Color.FromArgb(30, Color.Gray);
    private Color missingBackColor;
    private Color newBackColor;
    private Color newFontColor;
    private Color selectedFontColor;
    private Color selectedBackColor;
    #endregion

    #region Static properties

    /// <summary>
    /// The private constructor makes this the only instance.
    /// </summary>
    public static readonly FolderComparePalette Instance = new FolderComparePalette();
    #endregion
    
    #region Constructor

    private FolderComparePalette()
    {
    }
    #endregion 

    #region Public methods
    
    /// <summary>
    /// Until this runs, the colour fields hold default(Color), which is Color.Empty. Example:
    /// UpdateColors opens a bracket (depth 1), each SetColor opens and closes its own (2, then back
    /// to 1), and the final EndUpdate returns the depth to 0 and raises Changed once if any of the
    /// three colours differed.
    /// </summary>
    public void UpdateColors(ColorProvider colorProvider)
    {
      newBackColor = colorProvider.GetColor(ColorIndex.NewBackground);
      missingBackColor = colorProvider.GetColor(ColorIndex.MissingBackground);
      newFontColor = colorProvider.GetColor(ColorIndex.NonModifiedForeground);
      selectedFontColor = colorProvider.GetColor(ColorIndex.TextSelected);
      selectedBackColor = colorProvider.GetColor(ColorIndex.SelectedBackground);
      IDiffPalette palette = this;
      palette.BeginUpdate();
      palette.SetColor(DiffPaletteColors.Modified, colorProvider.GetColor(ColorIndex.ModifiedBackground));
      palette.SetColor(DiffPaletteColors.New, newBackColor);
      palette.SetColor(DiffPaletteColors.Missing, missingBackColor);
      palette.EndUpdate();
    }

    /// <summary>
    /// Selection wins over state. Modified, OnlyInSource and OnlyInTarget take the Modified,
    /// Missing and New entries; any other state leaves the nullable unset, so it ends up as
    /// Color.Transparent.
    /// </summary>
    public Color GetBackgroundColor(ComparisonState state, bool isSelected)
    {
      if (isSelected)
        return selectedBackColor;

      Color? stateBackgroundColor = null;
      switch (state)
      {
        case ComparisonState.Modified:
          stateBackgroundColor = ((IDiffPalette)this).GetColor(DiffPaletteColors.Modified);
          break;

        case ComparisonState.OnlyInSource:
          stateBackgroundColor = ((IDiffPalette)this).GetColor(DiffPaletteColors.Missing);
          break;

        case ComparisonState.OnlyInTarget:
          stateBackgroundColor = ((IDiffPalette)this).GetColor(DiffPaletteColors.New);
          break;
      }

      if (!stateBackgroundColor.HasValue)
        stateBackgroundColor = Color.Transparent;

      return stateBackgroundColor.Value;
    }

    /// <summary>
    /// Selection gives the selected text colour; every other path returns the colour read from
    /// NonModifiedForeground.
    /// </summary>
    public Color GetForegroundColor(ComparisonState state, DateTimeState dateTimeState, bool isSelected)
    {
      if (isSelected)
        return selectedFontColor;

      if (state == ComparisonState.Modified)
        return newFontColor;

      if (dateTimeState == DateTimeState.Changed)
        return newFontColor;

      return newFontColor;
    }
    #endregion

    #region Public types

    public enum DateTimeState
    {
      Normal,
      Changed
    }
    #endregion
        
    #region Private methods

    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
    #endregion

    #region IDiffPalette Members

    public event EventHandler Changed;

    void IDiffPalette.BeginUpdate()
    {
      ++updateCount;
    }

    void IDiffPalette.EndUpdate()
    {
      --updateCount;
      if (updateCount == 0 && changed)
      {
        changed = false;
        OnChanged();
      }
    }

    Color IDiffPalette.GetColor(DiffPaletteColors item)
    {
      if (colors.ContainsKey(item))
        return colors[item];
      // Keys not in the dictionary return Color.Empty instead of throwing.
      return Color.Empty;
    }

    void IDiffPalette.SetColor(DiffPaletteColors item, Color color)
    {
      ((IDiffPalette)this).BeginUpdate();
      // Only the three keys seeded above can be set; unknown keys and unchanged colours are
      // ignored, so neither marks the palette as changed.
      if (colors.ContainsKey(item) && colors[item] != color)
      {
        changed = true;
        colors[item] = color;
      }
      ((IDiffPalette)this).EndUpdate();
    }
    #endregion
  }
}
