namespace Devart.FileCompare
{
    /// <summary>
    /// Implemented by elements that consist of a body.
    /// </summary>
    public interface IBodyContainer
    {
        /// <summary>
        /// Gets or sets the number of the line where the body of the element starts.
        /// </summary>
        /// <value>
        /// The number of the line where the body starts.
        /// Begins with 0.
        /// </value>
        int BodyStartLine 
        { 
            // Line numbers are zero-based, so a body starting on the file's first line reads 0,
            // not 1.
            get; 
            // Settable so the parser can fill it in after the element is created.
            set; 
        }
    }
}
