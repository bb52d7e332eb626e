namespace Devart.FileCompare
{
    using System;
    
    /// <summary>
    /// Implemented by objects which notify about closing.
    /// </summary>
    public interface ICloseNotify
    {
        /// <summary>
        /// Occurs when object is closed.
        /// </summary>
        event EventHandler Closed;
    }
}
