namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageFolderMisc"/> in Tools, Options.</summary>
    public class OptionsPageFolderMisc : VsOptionsPage<Studio.OptionsPageFolderMisc>
    {
    }
}
