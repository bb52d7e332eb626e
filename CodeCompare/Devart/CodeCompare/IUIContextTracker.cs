namespace Devart.CodeCompare
{
    /// <summary>Keeps the merge UI context in step with the active comparison.</summary>
    public interface IUIContextTracker
    {
        void ValidateMergeContext();
    }
}
