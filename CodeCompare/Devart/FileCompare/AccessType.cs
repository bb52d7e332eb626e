namespace Devart.FileCompare
{
    /// <summary>
    /// Type of access to an element in a structure.
    /// </summary>
    public enum AccessType
    {
        /// <summary>
        /// Access type is not defined.
        /// </summary>
        None,

        /// <summary>
        /// The element has 'public' access type.
        /// </summary>
        Public,

        /// <summary>
        /// The element has 'internal' access type.
        /// </summary>
        Internal,

        /// <summary>
        /// The element has 'protected' access type.
        /// </summary>
        Protected,

        /// <summary>
        /// The element has 'protected internal' access type.
        /// </summary>
        ProtectedInternal,

        /// <summary>
        /// The element has 'private' access type.
        /// </summary>
        Private,
        Default
    }
}
