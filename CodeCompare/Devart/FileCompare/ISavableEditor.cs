namespace Devart.FileCompare
{
    using System;

    /// <summary>
    /// Interface which provides interaction between content collector and diagram editor.
    /// </summary>
    public interface ISavableEditor
    {
        /// <summary>
        /// Occurs immediately after document was successfully saved.
        /// </summary>
        event EventHandler Saved;

        /// <summary>
        /// Saves the editor content.
        /// </summary>
        /// <param name="saveAs">
        /// A value indicating whether the Save As dialog should be shown.
        /// </param>
        /// <returns>
        /// Whether the document is saved.
        /// </returns>
        bool Save(bool saveAs);
    }
}
