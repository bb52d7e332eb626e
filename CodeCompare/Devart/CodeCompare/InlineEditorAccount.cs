namespace Devart.CodeCompare
{
    /// <summary>
    /// Whether an inline editor (such as a rename box in the folder tree) is open; it keeps keys
    /// like Escape for itself while it is.
    /// </summary>
    public static class InlineEditorAccount
    {
        public static bool IsInlineEditorActive { get; set; }
    }
}
