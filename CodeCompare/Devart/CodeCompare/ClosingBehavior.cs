namespace Devart.CodeCompare
{
    /// <summary>What happens to open comparisons when the application is closed.</summary>
    public enum ClosingBehavior
    {
        PromptAndRemember,
        PromptAndDontRemember,
        Close,
        Hide
    }
}
