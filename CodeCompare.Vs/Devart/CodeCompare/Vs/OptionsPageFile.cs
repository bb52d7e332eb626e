namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageFile"/> in Tools, Options.</summary>
    public class OptionsPageFile : VsOptionsPage<Studio.OptionsPageFile>
    {
    }
}
