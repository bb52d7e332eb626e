namespace Devart.FileCompare
{
    /// <summary>
    /// Type of code parser.
    /// </summary>
    public enum CodeParserEnum
    {
        /// <summary>
        /// Parser type is not selected.
        /// </summary>
        None,

        /// <summary>
        /// Parser for C# file type is selected.
        /// </summary>
        CSharp,

        /// <summary>
        /// Parser for Visual Basic file type is selected.
        /// </summary>
        VisualBasic,

        /// <summary>
        /// Parser for Cpp file type is selected.
        /// </summary>
        Cpp,

        /// <summary>
        /// Parser for Java file type is selected.
        /// </summary>
        Java,

        /// <summary>
        /// Parser for JavaScript file type is selected.
        /// </summary>
        JavaScript,

        /// <summary>
        /// Parser for Xml file type is selected.
        /// </summary>
        Xml
    }
}
