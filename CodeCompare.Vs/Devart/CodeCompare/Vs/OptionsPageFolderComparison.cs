namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageFolderComparison"/> in Tools, Options.</summary>
    public class OptionsPageFolderComparison : VsOptionsPage<Studio.OptionsPageFolderComparison>
    {
    }
}
