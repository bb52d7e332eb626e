namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageFolderFilter"/> in Tools, Options.</summary>
    public class OptionsPageFolderFilter : VsOptionsPage<Studio.OptionsPageFolderFilter>
    {
    }
}
