namespace Devart.CodeCompare.Vs
{
    /// <summary>The app's options page <see cref="Studio.OptionsPageGeneral"/> in Tools, Options.</summary>
    public class OptionsPageGeneral : VsOptionsPage<Studio.OptionsPageGeneral>
    {
    }
}
