namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageColors"/> in Tools, Options.</summary>
    public class OptionsPageColors : VsOptionsPage<Studio.OptionsPageColors>
    {
    }
}
