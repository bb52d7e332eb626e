/*
 * Declares the studio option set: it adds options with their defaults and changes the defaults of
 * two inherited options. One default is read from a machine-wide registry value and falls back to
 * true.
 */
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.Shell;
using Devart.Shell.Studio;
using Microsoft.Win32;

internal sealed class StudioOptionGroup : StudioShellOptionGroup
{
    public StudioOptionGroup()
    {
        // The default language option stores Text's display name, taken from the LanguageCatalog
        // name table.
        base.AddOption(StringLookup.Get(-326498003), LanguageCatalog.GetLanguageName(LanguageTypes.Text));
        base.AddOption(StringLookup.Get(-326497462), ClosingByEscBehavior.Prompt);
        base.AddOption(StringLookup.Get(-326497965), EnvironmentChoiceBehavior.PromptVSOrSeveral);
        // The option and the registry value share the same looked-up name, so the machine value
        // seeds this option's default.
        base.AddOption(StringLookup.Get(-326497933), this.ReadMachineDefault());
        base.AddOption(StringLookup.Get(-326498149), true);
        // ChangeDefaultValue is used where AddOption is not, so these two keys are expected to be
        // registered already by the base option group.
        base.ChangeDefaultValue(StringLookup.Get(-326498124), true);
        base.ChangeDefaultValue(StringLookup.Get(-326498096), 1);
        base.AddOption(StringLookup.Get(-326498106), true);
        base.AddOption(StringLookup.Get(-326498078), 10485760L);
        base.AddOption(StringLookup.Get(-326498290), true);
        base.AddOption(StringLookup.Get(-326498267), 524288L);
    }

    private object ReadMachineDefault()
    {
        // The key is opened read-only under HKEY_LOCAL_MACHINE; a missing key gives null, and the
        // method returns true.
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductPaths.RegistryKey, false))
        {
            if (key != null)
            {
                try
                {
                    // GetValue falls back to true when the value is absent. A value that
                    // bool.Parse rejects throws, the empty catch swallows it, and the result is
                    // also true.
                    return bool.Parse(key.GetValue(StringLookup.Get(-326497933), true).ToString());
                }
                catch
                {
                }
            }
        }
        return true;
    }
}
