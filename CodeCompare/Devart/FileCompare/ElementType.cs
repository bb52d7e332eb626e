namespace Devart.FileCompare
{
    /// <summary>
    /// Type of a structure element.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// The element is a root of a structure.
        /// </summary>
        Root,

        /// <summary>
        /// The element is a namespace imports section.
        /// </summary>
        Import,

        /// <summary>
        /// The element is a namespace.
        /// </summary>
        Namespace,

        /// <summary>
        /// The element is an enumeration.
        /// </summary>
        Enum,

        /// <summary>
        /// The element is an interface.
        /// </summary>
        Interface,

        /// <summary>
        /// The element is a class.
        /// </summary>
        Class,

        /// <summary>
        /// The element is a structure (C#, Visual Basic).
        /// </summary>
        Struct,

        /// <summary>
        /// The element is a module (Visual Basic only).
        /// </summary>
        Module,

        /// <summary>
        /// The element is a delegate.
        /// </summary>
        Delegate,

        /// <summary>
        /// The element is a function or a procedure.
        /// </summary>
        Method,

        /// <summary>
        /// The element is a property or an attribute.
        /// </summary>
        Property,

        /// <summary>
        /// The element is an event (C#, Visual Basic).
        /// </summary>
        Event,

        /// <summary>
        /// The element is a field or a member variable (C++).
        /// </summary>
        Field,

        /// <summary>
        /// The element is a macro (C++).
        /// </summary>
        Macro,

        /// <summary>
        /// The element is a typedef (C++).
        /// </summary>
        TypeDef,

        /// <summary>
        /// The element is of a type that is not specified in the ElementType.
        /// </summary>
        Other,
        NotSet
    }
}
