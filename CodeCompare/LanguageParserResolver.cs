/*
 * Chooses a code parser from the syntax language of a compare unit's editor. Only six languages
 * have a parser. Every other language, and any editor that is not an ISyntaxEditor, gets
 * CodeParserEnum.None.
 */
using Devart.FileCompare;
using Devart.Shell;

internal sealed class LanguageParserResolver : ILanguageObtainService
{
    public LanguageParserResolver()
    {
    }

    public CodeParserEnum GetLanguageParserType(FileCompareUnit unit)
    {
        ISyntaxEditor editor = unit.Editor as ISyntaxEditor;
        if (editor != null)
        {
            switch (editor.LanguageType)
            {
                case LanguageTypes.CSharp:
                    return CodeParserEnum.CSharp;
                case LanguageTypes.Cpp:
                    return CodeParserEnum.Cpp;
                case LanguageTypes.VisualBasic:
                    return CodeParserEnum.VisualBasic;
                case LanguageTypes.Java:
                    return CodeParserEnum.Java;
                case LanguageTypes.JavaScript:
                    return CodeParserEnum.JavaScript;
                case LanguageTypes.Xml:
                    return CodeParserEnum.Xml;
            }
        }
        // For example, a Pascal or Text editor falls out of the switch and reaches this return.
        return CodeParserEnum.None;
    }
}
