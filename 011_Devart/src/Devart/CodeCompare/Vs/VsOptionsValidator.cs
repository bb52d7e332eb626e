/*
 * Temporarily overrides Visual Studio editor settings through DTE properties and later restores
 * them. One setting is the Fonts and Colors text editor font size, taken from the CodeCompare
 * options; the other is a FontSize property for each language-service toggle, set to 0. Each lock
 * keeps the previous values in an instance field and returns early if values are already kept; the
 * matching unlock writes them back and clears the field. After its DTE writes, each lock compares
 * user-settings registry snapshots taken before and after, and reverts the entries that changed,
 * appeared or vanished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using EnvDTE;
using Devart.Common;

namespace Devart.CodeCompare.Vs
{
  internal sealed class VsOptionsValidator
  {
    /// <summary>
    /// Built once per process from the Language Services configuration subkeys, then shared by all
    /// instances and never refreshed.
    /// </summary>
    private static string[] saveToggles;

    private static string[] GetSaveToggles()
    {
      if (saveToggles == null)
      {
        string[] notAToggleSubKeys = { "General", "TextEditor", "CodeCompare" };

        var toggles = new List<string>();

        using (RegistryKey root = VsUtils.OpenConfigurationRegistryKey(@"Languages\Language Services"))
        {
          foreach (string s in root.GetSubKeyNames())
            if (!string.IsNullOrEmpty(s) && Array.IndexOf(notAToggleSubKeys, s) < 0 && !s.Contains(@"\"))
              toggles.Add(s);
        }

        saveToggles = toggles.ToArray();
      }

      return saveToggles;
    }

    /// <summary>
    /// Size the property held before the override; 0 means no override is active.
    /// </summary>
    private short codeLensFontSize;

    /// <summary>
    /// Value of each toggle before it was zeroed, keyed by name; null means the toggles are not
    /// locked.
    /// </summary>
    private Dictionary<string, int> savedToggles;

    public VsOptionsValidator()
    {
    }

    public void SetFontSizeOverride(bool required)
    {
      if (required)
        LockFontSize();
      else if (codeLensFontSize != 0)
      {
        RestoreFontSize(codeLensFontSize);
        codeLensFontSize = 0;
      }
    }

    public void SetKeyValuesOverride(bool required)
    {
      if (required)
        LockSaveFontValues();
      else if (savedToggles != null)
      {
        // A toggle whose read failed was recorded as 0, so it is restored to 0.
        foreach (var item in savedToggles)
          SetToggleValue(GetToggleProperty(item.Key), item.Value);

        savedToggles = null;
      } 
    }

    public void SyncFontSize()
    {
      // This local shadows the field, which is reached below through this.
      var codeLensFontSize = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().FontSize;
      if (!codeLensFontSize.HasValue)
      {
        if (this.codeLensFontSize != 0)
        {
          RestoreFontSize(this.codeLensFontSize);
          this.codeLensFontSize = 0;
        }
        return;
      }

      Property p = GetCodeLensFontProperty();

      try
      {
        // Returns if the property already shows the configured size; a failed read or cast is
        // logged and the size is applied anyway.
        if (p != null && p.Value != null && (short) p.Value == codeLensFontSize.Value)
          return;
      }
      catch (Exception e)
      {
        Tracer.WriteError(e);
      }
      

      // LockFontSize returns early while the field is nonzero, so the field is cleared to force a
      // write, and then the earliest saved size is put back. Example: an original 10 is overridden
      // to 12 (field 10); the option becomes 14, so LockFontSize writes 14 and stores 12, and then
      // the field returns to 10.
      short currentCodeLensFontSize = this.codeLensFontSize;
      this.codeLensFontSize = 0;
      SetFontSizeOverride(true);

      if (currentCodeLensFontSize > 0)
        this.codeLensFontSize = currentCodeLensFontSize;
    }

    private void LockSaveFontValues()
    {
      int savedValues;

      if (savedToggles != null)
        return;

      savedToggles = new Dictionary<string, int>();
      // Before-snapshot: each TextEditor subkey mapped to its Value, or -1 when the value is
      // absent.
      Dictionary<string, int> toggledSave = GetSaveSubKeys();
      foreach (string s in GetSaveToggles())
        savedToggles[s] = SetToggleValue(GetToggleProperty(s), 0);

      // After-snapshot; the steps below undo each difference between the two snapshots.
      Dictionary<string, int> saveSubKeys = GetSaveSubKeys();
      {
        // Values present before that are now missing or different are rewritten; for example,
        // before 1 and after 0 writes 1 back. Values that newly appeared are deleted, and subkeys
        // that newly appeared are removed whole.
        var changedSubKeys = toggledSave.Where(e => e.Value >= 0 && (!saveSubKeys.TryGetValue(e.Key, out savedValues) || savedValues != e.Value));
        AddValueToSaveSubkeys(@"TextEditor", "Value", changedSubKeys);

        var removedSubKeys = toggledSave.Where(e => e.Value < 0 && saveSubKeys.TryGetValue(e.Key, out savedValues) && savedValues >= 0);
        DeleteValueFromSaveSubKeys(@"TextEditor", "Value", removedSubKeys.Select(e => e.Key));

        DeleteSaveSubkeys(@"TextEditor", saveSubKeys.Select(e => e.Key).Except(toggledSave.Select(e => e.Key)));
      }
    }

    private void LockFontSize()
    {
      short? codeLensFontSize = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().FontSize;
      if (this.codeLensFontSize != 0 || !codeLensFontSize.HasValue)
        return;

      int savedValues;

      Dictionary<string, int> toggledSave = GetToggledSaveSubKeys();
      // The field gets the previous size only if the write changed it, so a no-op or failed write
      // leaves it 0 and leaves nothing to restore.
      this.codeLensFontSize = RestoreFontSize(codeLensFontSize.Value);

      Dictionary<string, int> saveSubKeys = GetToggledSaveSubKeys();

      // Same undo as in LockSaveFontValues, but on GUID-named Text Config subkeys, where a
      // FontSize of 0 or less counts as absent.
      var changedSubKeys = toggledSave.Where(e => e.Value > 0 && (!saveSubKeys.TryGetValue(e.Key, out savedValues) || savedValues != e.Value));
      AddValueToSaveSubkeys(@"Text Config", "FontSize", changedSubKeys);

      var removedSubKeys = toggledSave.Where(e => e.Value <= 0 && saveSubKeys.TryGetValue(e.Key, out savedValues) && savedValues > 0).Select(e => e.Key);
      DeleteValueFromSaveSubKeys(@"Text Config", "FontSize", removedSubKeys);

      var addedSubKeys = saveSubKeys.Select(e => e.Key).Except(toggledSave.Select(e => e.Key));
      DeleteSaveSubkeys(@"Text Config", addedSubKeys);
    }

    /// <summary>
    /// Applies as well as restores: it writes the size when it is positive and returns the prior
    /// size only if it differed, else 0. Example: property 10 with argument 12 writes 12 and
    /// returns 10; property 12 with argument 12 returns 0; argument 0 writes nothing. Failures are
    /// logged and yield 0.
    /// </summary>
    private short RestoreFontSize(short codeLensFontSize)
    {
      EnvDTE.Property codeLensProperty = GetCodeLensFontProperty();
      if (codeLensProperty != null)
      {
        try
        {
          short saveCodeLensFont = 0;
          if (codeLensProperty.Value != null)
            saveCodeLensFont = (short)codeLensProperty.Value;

          if (codeLensFontSize > 0)
          {
            codeLensProperty.Value = codeLensFontSize;
            if (codeLensFontSize != saveCodeLensFont)
              return saveCodeLensFont;
          }
        }
        catch (Exception e)
        {
          Tracer.WriteError(e);
        }
      }

      return 0;
    }

    /// <summary>
    /// Returns the prior value (0 if null) and writes only when the new value differs; a missing
    /// property or a failure returns 0.
    /// </summary>
    private int SetToggleValue(EnvDTE.Property togglesValue, int newValue)
    {
      if (togglesValue != null)
      {
        try
        {
          int currentFontValue = 0;
          if (togglesValue.Value != null)
            currentFontValue = Convert.ToInt32(togglesValue.Value);

          if (newValue != currentFontValue)
            togglesValue.Value = newValue;

          return currentFontValue;
        }
        catch (Exception exception1)
        {
          Tracer.WriteError(exception1);
        }
      }

      return 0;
    }

    private Dictionary<string, int> GetToggledSaveSubKeys()
    {
      var result = new Dictionary<string, int>();
      using (RegistryKey commonKey = VsUtils.OpenUserSettingsRegistryKey(@"Text Config", false))
      {
        if (commonKey == null)
          return result;

        foreach (string s in commonKey.GetSubKeyNames())
        {
          var g = Guid.Empty;

          if (!Guid.TryParse(s, out g))
            continue;

          RegistryKey subkey = commonKey.OpenSubKey(s);

          if (subkey != null)
            result.Add(s, (int)subkey.GetValue(@"FontSize", 0));
        }
      }

      return result;
    }

    private Dictionary<string, int> GetSaveSubKeys()
    {
      Dictionary<string, int> result = new Dictionary<string, int>();

      // Reads every subkey; -1 marks a missing Value so it can be told apart from a stored 0.
      using (RegistryKey commonKey = VsUtils.OpenUserSettingsRegistryKey(@"TextEditor"))
        if (commonKey != null)
          foreach (string s in commonKey.GetSubKeyNames())
            using (RegistryKey subkey = commonKey.OpenSubKey(s))
              if (subkey != null)
                result[s] = (int)subkey.GetValue(@"Value", -1);

      return result;
    }

    private void DeleteSaveSubkeys(string suffix, IEnumerable<string> targetSuffix)
    {
      // Empty input returns before any key is opened; a subtree that is already gone does not
      // throw, and each failure is logged without stopping the rest.
      if (targetSuffix.Count() == 0)
        return;

      using (RegistryKey parentKey = VsUtils.OpenUserSettingsRegistryKey(suffix, true))
      {
        if (parentKey == null)
          return;

        foreach (var subKey in targetSuffix)
          try
          {
            parentKey.DeleteSubKeyTree(subKey, false);
          }
          catch (Exception exc)
          {
            Tracer.WriteError(exc);
          }
      }
    }

    private void DeleteValueFromSaveSubKeys(string parentKeySuffix, string valueName, IEnumerable<string> subKeySuffix)
    {
      // Missing subkeys are skipped and a missing value does not throw; errors are logged per
      // subkey.
      if (subKeySuffix.Count() == 0)
        return;

      using (RegistryKey parentKey = VsUtils.OpenUserSettingsRegistryKey(parentKeySuffix))
      {
        if (parentKey == null)
          return;

        foreach (var sKey in subKeySuffix)
        {
          try
          {
            using (RegistryKey childKey = parentKey.OpenSubKey(sKey, true))
            {
              if (childKey == null)
                continue;

              childKey.DeleteValue(valueName, false);
            }
          }
          catch (Exception exc)
          {
            Tracer.WriteError(exc);
          }
        }
      }
    }

    private void AddValueToSaveSubkeys(string parentKeySuffix, string valueName, IEnumerable<KeyValuePair<string, int>> subKeySuffix)
    {
      // Only existing subkeys receive the value; missing ones are skipped, not created.
      if (subKeySuffix.Count() == 0)
        return;

      using (RegistryKey parentKey = VsUtils.OpenUserSettingsRegistryKey(parentKeySuffix))
      {
        if (parentKey == null)
          return;

        foreach (var sKey in subKeySuffix)
        {
          try
          {
            using (RegistryKey childKey = parentKey.OpenSubKey(sKey.Key, true))
            {
              if (childKey == null)
                continue;
              childKey.SetValue(valueName, sKey.Value);
            }
          }
          catch (Exception exc)
          {
            Tracer.WriteError(exc);
          }
        }
      }
    }

    private EnvDTE.Property GetCodeLensFontProperty()
    {
      return VsPropertyProvider.GetProperty(@"FontsAndColors", @"Text Editor", @"FontSize");
    }

    /// <summary>
    /// The toggle name is the middle part of the lookup, between Text Editor and FontSize.
    /// </summary>
    private EnvDTE.Property GetToggleProperty(string toggleName)
    {
      return VsPropertyProvider.GetProperty(@"Text Editor", toggleName, @"FontSize");
    }
  }
}
