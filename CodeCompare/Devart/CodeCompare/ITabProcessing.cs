namespace Devart.CodeCompare
{
    /// <summary>A document that moves the input focus between its panes on Tab.</summary>
    public interface ITabProcessing
    {
        /// <summary>Returns true when the key was used.</summary>
        bool ProcessTab(bool forward);
    }
}
