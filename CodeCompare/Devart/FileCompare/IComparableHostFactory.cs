namespace Devart.FileCompare
{
    using System;

    using Devart.Shell.TextCompare;

    /// <summary>
    /// Implement this interface to realize factory for holders of IComparable content
    /// It may be useful for custom types of files which must be added to system.
    /// </summary>
    public interface IComparableHostFactory
    {
        /// <summary>
        /// Creates <see cref="IComparableHost"/> by source file path. May return null.
        /// </summary>
        /// <param name="serviceProvider">
        /// external <see cref="IServiceProvider"/> for creation of new <see cref="IComparableHost"/>
        /// </param>
        /// <param name="compareUnit">
        /// <see cref="FileCompareUnit"/> which holds main parameters of file.
        /// </param>
        /// <returns>
        /// null if factory have no suitable implementation. 
        /// Otherwise - new instance of <see cref="IComparableHost"/>
        /// </returns>
        IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit compareUnit);
    }
}
