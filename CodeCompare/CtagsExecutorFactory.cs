/*
 * Returns a CSharpCtagsExecutor for CodeParserEnum.Cpp and null for any other language.
 */
using Devart.FileCompare;
using Devart.Shell.Compare;

static class CtagsExecutorFactory
{
    public static CtagsExecutor CreateExecutor( CodeParserEnum lang )
    {
        if (lang == CodeParserEnum.Cpp)
            return new CSharpCtagsExecutor();
        return null;
    }
}
