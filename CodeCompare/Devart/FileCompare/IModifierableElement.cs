namespace Devart.FileCompare
{
    /// <summary>
    /// Implemented by elements that consist of visibility modifiers.
    /// </summary>
    public interface IModifierableElement
    {
        /// <summary>
        /// Returns the visibility modifier.
        /// </summary>
        /// <value>
        /// An <see cref="AccessType"/> enumerator value.
        /// </value>
        AccessType VisibilityModifier 
        { 
            // None means the element has no access modifier of its own, which is not the same as
            // Private.
            get; 
        }

        /// <summary>
        /// Returns a value indicating whether the element is static.
        /// </summary>
        /// <value>
        /// True or False.
        /// </value>
        bool IsStatic 
        { 
            // Reported on its own, so a member can be Public and static at the same time.
            get; 
        }
    }
}
