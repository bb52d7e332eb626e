namespace Devart.FileCompare
{
    /// <summary>
    /// Service for getting the parser type from file's extensions. 
    /// <see cref="ILanguageObtainService"/>
    /// </summary>
    public interface ILanguageObtainService
    {
        /// <summary>
        /// Return Language type for certain file. <see cref="ILanguageObtainService"/>
        /// </summary>
        /// <param name="unit">File. <see cref="FileCompareUnit"/></param>
        /// <returns>Parser type. <see cref="CodeParserEnum"/></returns>
        CodeParserEnum GetLanguageParserType(FileCompareUnit unit);
    }
}
