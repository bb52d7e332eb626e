/*
 * Temporarily changes the Visual Studio text editor font size and turns word wrap off for every
 * language while a compare document is active, then writes the earlier values back once another
 * document is active. Callers pass a flag saying whether such a document is active. The first
 * activation saves the previous values in _fontSizeToRestore and _wordWrapsToRestore, and later
 * activations do nothing until a restore clears them. Changes go through DTE properties. Because
 * those changes can also alter the user-settings registry, the registry is read before and after
 * each change, and changed values, added values and new keys are put back to the earlier snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Devart.Common;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
    class VsOptionsValidator
    {
        public VsOptionsValidator()
        {
        }

        /// <summary>
        /// Built once and cached in a static field, so the list is not rebuilt if languages appear
        /// later. It holds the subkey names under AutomationProperties\TextEditor, skipping
        /// AllLanguages, Fonts, General and any name containing "Specific".
        /// </summary>
        private string[] WordWrapLanguages
        {
            get
            {
                if (_wordWrapLanguages == null)
                {
                    string[] ignoreLanguages = { "AllLanguages", "Fonts", "General" };
                    List<string> languages = new List<string>();
                    using (RegistryKey root = VsUtils.OpenConfigurationRegistryKey(@"AutomationProperties\TextEditor"))
                    {
                        foreach (string lang in root.GetSubKeyNames())
                        {
                            if (!string.IsNullOrEmpty(lang) && Array.IndexOf(ignoreLanguages, lang) < 0 && !lang.Contains("Specific"))
                                languages.Add(lang);
                        }
                    }
                    _wordWrapLanguages = languages.ToArray();
                }
                return _wordWrapLanguages;
            }
        }

        /// <summary>
        /// When the flag is set, the configured size is applied, which does nothing if a size is
        /// already saved. Otherwise the saved size is written back, and 0 means there is nothing to
        /// restore.
        /// </summary>
        public void ValidateFontSize(bool isOurDocumentActive)
        {
            if (isOurDocumentActive)
            {
                SetCodeCompareFont();
            }
            else if (_fontSizeToRestore != 0)
            {
                SetFontSizeViaDte(_fontSizeToRestore);
                _fontSizeToRestore = 0;
            }
        }

        /// <summary>
        /// Same pattern as the font size, but null rather than 0 marks that nothing is saved.
        /// Clearing the set after the restore lets the next activation capture fresh values.
        /// </summary>
        public void ValidateWordWrap(bool isOurDocumentActive)
        {
            if (isOurDocumentActive)
            {
                DisableWordWrap();
            }
            else if (_wordWrapsToRestore != null)
            {
                foreach (var save in _wordWrapsToRestore)
                    SetWordWrapViaDte(GetWordWrapProperty(save.Key), save.Value);
                _wordWrapsToRestore = null;
            }
        }

        /// <summary>
        /// Reacts to a change of the configured size. A null option means no override, so any saved
        /// user size is written back.
        /// </summary>
        public void ProcessFontSizeChange()
        {
            var foumeOptions = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
            short? newFontSize = foumeOptions.FontSize;
            if (newFontSize == null)
            {
                if (_fontSizeToRestore != 0)
                {
                    SetFontSizeViaDte(_fontSizeToRestore);
                    _fontSizeToRestore = 0;
                }
            }
            else
            {
                EnvDTE.Property p = GetFontSizeProperty();
                try
                {
                    // Nothing to do when the editor already shows the configured size. A failed
                    // read or cast is only traced, and the size is then reapplied.
                    if (p != null && p.Value != null && (short)p.Value == newFontSize.Value)
                        return;
                }
                catch (System.Exception e)
                {
                    Tracer.WriteError(e);
                }
                // SetCodeCompareFont returns early while a size is saved, so the saved value is
                // cleared to force the new size through, then put back so a later restore writes
                // the user's size and not the previous override. Example: user size 10, override
                // 12, new option 14. The saved 10 is cleared, 14 is applied and returns 12, and 12
                // is then replaced by 10.
                short fontSizeToRestore = _fontSizeToRestore;
                _fontSizeToRestore = 0;
                ValidateFontSize(true);
                if (fontSizeToRestore > 0)
                    _fontSizeToRestore = fontSizeToRestore;
            }
        }

        /// <summary>
        /// A non-null saved set means wrap is already off for this activation, so the whole
        /// sequence runs once until a restore.
        /// </summary>
        private void DisableWordWrap()
        {
            if (_wordWrapsToRestore != null)
                return;
            
            _wordWrapsToRestore = new Dictionary<string, int>();

            Dictionary<string, int> wordWrapsOld = ReadWordWrap();

            foreach (var lang in WordWrapLanguages)
                _wordWrapsToRestore[lang] = SetWordWrapViaDte(GetWordWrapProperty(lang), 0);

            Dictionary<string, int> wordWrapsNew = ReadWordWrap();

            {
                // Languages that had a stored Word Wrap value (0 or more) that is now gone or
                // different get the old value written back.
                var q = from langIndex in wordWrapsOld
                        where langIndex.Value >= 0 && (!wordWrapsNew.TryGetValue(langIndex.Key, out var newValue) || newValue != langIndex.Value)
                        select langIndex;
                WriteRegistryValues(@"Text Editor", "Word Wrap", q);
            }
            {
                // Languages whose key existed with no Word Wrap value (read as -1) and has since
                // gained one get that value removed.
                var q = from langIndex in wordWrapsOld
                        where langIndex.Value < 0 && wordWrapsNew.TryGetValue(langIndex.Key, out var newValue) && newValue >= 0
                        select langIndex;
                RemoveRegistryValues("Text Editor", "Word Wrap", q.Select((a => a.Key)));
            }

            // Language keys that the DTE changes created are deleted entirely.
            RemoveRegistryTrees(@"Text Editor", wordWrapsNew.Select(a => a.Key).Except(wordWrapsOld.Select(a => a.Key)));
        }

        /// <summary>
        /// Does nothing without a configured size, or when a size is already saved, so repeated
        /// activations keep the first saved user size.
        /// </summary>
        private void SetCodeCompareFont()
        {
            short? fontSize = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().FontSize;
            if (_fontSizeToRestore != 0 || fontSize == null)
                return;

            Dictionary<string, int> fontsOld = ReadFontSizes();

            // Receives the previous size only if it actually changed, else 0. If the editor
            // already had the configured size, nothing is marked for restore.
            _fontSizeToRestore = SetFontSizeViaDte(fontSize.Value);

            Dictionary<string, int> fontsNew = ReadFontSizes();

            {
                // Same registry restore as for word wrap, but a missing FontPointSize reads as 0.
                // Positive old values that changed are written back, values that were 0 and became
                // positive are removed, and new category keys are deleted.
                var q = from guidSize in fontsOld
                        where guidSize.Value > 0 && (!fontsNew.TryGetValue(guidSize.Key, out var newValue) || newValue != guidSize.Value)
                        select guidSize;
                WriteRegistryValues(@"FontAndColors", @"FontPointSize", q);
            }
            {
                var q = from guidSize in fontsOld
                        where guidSize.Value <= 0 && fontsNew.TryGetValue(guidSize.Key, out var newValue) && newValue > 0
                        select guidSize;
                RemoveRegistryValues(@"FontAndColors", @"FontPointSize", q.Select((a => a.Key)));
            }
            RemoveRegistryTrees(@"FontAndColors", fontsNew.Select((a => a.Key)).Except(fontsOld.Select((a => a.Key))));
        }

        /// <summary>
        /// Returns the earlier size only when a positive new size was written and it differed.
        /// Example: old 10, new 12 returns 10, while old 12, new 12 returns 0. A missing property,
        /// a size of 0 or less, or a traced exception also give 0.
        /// </summary>
        private short SetFontSizeViaDte(short newFontSize)
        {
            EnvDTE.Property property = GetFontSizeProperty();
            if (property != null)
            {
                try
                {
                    short oldFontSize = 0;
                    if (property.Value != null)
                        oldFontSize = (short)property.Value;
                    
                    if (newFontSize > 0)
                    {
                        property.Value = newFontSize;
                        if (newFontSize != oldFontSize)
                            return oldFontSize;
                    }
                }
                catch (System.Exception e)
                {
                    Tracer.WriteError(e);
                }
            }

            return 0;
        }

        /// <summary>
        /// Unlike the font setter, returns the earlier value even when unchanged and writes only if
        /// it differs. A null value counts as 0, and a missing property or an exception returns 0.
        /// </summary>
        private int SetWordWrapViaDte(EnvDTE.Property property, int newWordWrapValue)
        {
            if (property != null)
            {
                try
                {
                    int oldWordWrap = 0;
                    if (property.Value != null)
                        oldWordWrap = Convert.ToInt32(property.Value);
                    if (newWordWrapValue != oldWordWrap)
                        property.Value = newWordWrapValue;
                    return oldWordWrap;
                }
                catch (System.Exception e)
                {
                    Tracer.WriteError(e);
                }
            }

            return 0;
        }

        /// <summary>
        /// Maps each FontAndColors subkey whose name parses as a GUID to its FontPointSize, using 0
        /// when the value is absent. Other names are skipped, and a missing root gives an empty
        /// map.
        /// </summary>
        private Dictionary<string, int>  ReadFontSizes()
        {
            var values = new Dictionary<string, int>();
            
            using (RegistryKey fontsAndColors = VsUtils.OpenUserSettingsRegistryKey(@"FontAndColors", false))
            {
                if (fontsAndColors == null)
                    return values;
                foreach (string categoryKeyName in fontsAndColors.GetSubKeyNames())
                {
                    Guid categoryGuid = Guid.Empty;
                    if (!Guid.TryParse(categoryKeyName, out categoryGuid))
                        continue;
                    RegistryKey categoryKey = fontsAndColors.OpenSubKey(categoryKeyName);
                    if (categoryKey != null)
                        values.Add(categoryKeyName, (int)categoryKey.GetValue("FontPointSize", 0));
                }
            }
            return values;
        }

        /// <summary>
        /// Maps each language subkey under Text Editor to its Word Wrap value. A key with no such
        /// value maps to -1, which the restore queries in DisableWordWrap rely on.
        /// </summary>
        private Dictionary<string, int> ReadWordWrap()
        {
            var values = new Dictionary<string, int>();
            
            using (RegistryKey textEditorKey = VsUtils.OpenUserSettingsRegistryKey(@"\Text Editor"))
            {
                if (textEditorKey != null)
                {
                    foreach (var languageName in textEditorKey.GetSubKeyNames())
                    {
                        RegistryKey k = textEditorKey.OpenSubKey(languageName);
                        if (k != null)
                            values[languageName] = (int)k.GetValue("Word Wrap", -1);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// An empty list returns without opening the key. Subkeys that no longer exist are ignored,
        /// and each failure is traced without stopping the loop.
        /// </summary>
        private void RemoveRegistryTrees(string relativePath, IEnumerable<string> removeKeyNames)
        {
            if (removeKeyNames.Count() == 0)
                return;

            using (RegistryKey reset = VsUtils.OpenUserSettingsRegistryKey(relativePath, true))
            {
                if (reset == null)
                    return;
                
                foreach (string removeKey in removeKeyNames)
                {
                    try
                    {
                        reset.DeleteSubKeyTree(removeKey, false);
                    }
                    catch (System.Exception e)
                    {
                        Tracer.WriteError(e);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the named value from each listed subkey. Missing subkeys are skipped, and an
        /// absent value is not an error.
        /// </summary>
        private void RemoveRegistryValues(string relativePath, string propertyName, IEnumerable<string> keyNames)
        {
            if (keyNames.Count() == 0)
                return;
            
            using (RegistryKey unset = VsUtils.OpenUserSettingsRegistryKey(relativePath))
            {
                if (unset == null)
                    return;

                foreach (string key in keyNames)
                {
                    try
                    {
                        using (RegistryKey keyNode = unset.OpenSubKey(key, true))
                        {
                            if (keyNode != null)
                                keyNode.DeleteValue(propertyName, false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Tracer.WriteError(e);
                    }
                }
            }
        }

        /// <summary>
        /// Existing subkeys get the saved value back. Subkeys that have disappeared are skipped
        /// rather than recreated.
        /// </summary>
        private void WriteRegistryValues(string relativePath, string propertyName, IEnumerable<KeyValuePair<string, int>> valuesToSave)
        {
            if (valuesToSave.Count() == 0)
                return;
            
            using (RegistryKey reset = VsUtils.OpenUserSettingsRegistryKey(relativePath))
            {
                if (reset == null)
                    return;
                foreach (var kvp in valuesToSave)
                {
                    try
                    {
                        using (RegistryKey key = reset.OpenSubKey(kvp.Key, true))
                        {
                            if (key != null)
                                key.SetValue(propertyName, kvp.Value);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Tracer.WriteError(e);
                    }
                }
            }
        }

        private EnvDTE.Property GetFontSizeProperty()
        {
            // Callers check for a null result before reading or writing.
            return VsPropertyProvider.GetProperty(@"FontsAndColors", "TextEditor", "FontSize");
        }

        private EnvDTE.Property GetWordWrapProperty(string language)
        {
            return VsPropertyProvider.GetProperty(@"TextEditor", language, "WordWrap");
        }

        /// <summary>
        /// 0 means no font size is saved for restore.
        /// </summary>
        private short _fontSizeToRestore;
        /// <summary>
        /// Null means wrap has not been turned off. Otherwise it holds each language's value from
        /// before the change.
        /// </summary>
        private Dictionary<string, int> _wordWrapsToRestore;
        /// <summary>
        /// Static, so every instance shares the same language list.
        /// </summary>
        private static string[] _wordWrapLanguages;
    }
}
