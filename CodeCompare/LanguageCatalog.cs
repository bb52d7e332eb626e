/*
 * Maps languages to file extensions and display names, and picks a language for a compared file.
 * Detection looks up the file's explicit language extension, or else its path extension, in the
 * extension table. When nothing matches, the file content is checked for XML, with Text as the
 * fallback. The name table is read in both directions and also feeds the lazily cached,
 * fixed-order name list. A language's default extension is the first entry of its list.
 */
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using System.Collections.Generic;
using System.IO;

internal static class LanguageCatalog
{
    /// <summary>
    /// Both caches start null and are filled on the first call. The public methods hand out copies,
    /// so callers cannot change the cached order or names.
    /// </summary>
    private static List<LanguageTypes> orderedLanguages;
    private static List<string> languageNames;

    /// <summary>
    /// Lower-cased extensions are matched against these lists during detection, and the first entry
    /// of a list is the default extension. None and Custom have no entry here.
    /// </summary>
    private static readonly Dictionary<LanguageTypes, IList<string>> extensions = new Dictionary<LanguageTypes, IList<string>>
    {
        { LanguageTypes.Text, new List<string> { StringLookup.Get(-326491790) } },
        { LanguageTypes.Cpp, new List<string> { StringLookup.Get(-326491017), StringLookup.Get(-326491038), StringLookup.Get(-326485093), StringLookup.Get(-326485100), StringLookup.Get(-326485105), StringLookup.Get(-326485062), StringLookup.Get(-326485067) } },
        { LanguageTypes.CSharp, new List<string> { StringLookup.Get(-326485088) } },
        { LanguageTypes.VisualBasic, new List<string> { StringLookup.Get(-326485030), StringLookup.Get(-326485036), StringLookup.Get(-326485041) } },
        { LanguageTypes.Java, new List<string> { StringLookup.Get(-326484998) } },
        { LanguageTypes.JavaScript, new List<string> { StringLookup.Get(-326485002), StringLookup.Get(-326485024), StringLookup.Get(-326485222), StringLookup.Get(-326485227) } },
        { LanguageTypes.Xml, new List<string>
            {
                StringLookup.Get(-326485248), StringLookup.Get(-326485189), StringLookup.Get(-326485207), StringLookup.Get(-326485212), StringLookup.Get(-326485153), StringLookup.Get(-326485170),
                StringLookup.Get(-326485127), StringLookup.Get(-326485129), StringLookup.Get(-326485150), StringLookup.Get(-326485207), StringLookup.Get(-326485360), StringLookup.Get(-326485365),
                StringLookup.Get(-326485212), StringLookup.Get(-326485370), StringLookup.Get(-326485326), StringLookup.Get(-326485331), StringLookup.Get(-326485189), StringLookup.Get(-326485287),
                StringLookup.Get(-326485303), StringLookup.Get(-326485305), StringLookup.Get(-326485258), StringLookup.Get(-326485275), StringLookup.Get(-326485485), StringLookup.Get(-326485503),
                StringLookup.Get(-326485441), StringLookup.Get(-326485458), StringLookup.Get(-326485411), StringLookup.Get(-326485429), StringLookup.Get(-326485434), StringLookup.Get(-326485388),
                StringLookup.Get(-326485393), StringLookup.Get(-326485605), StringLookup.Get(-326485610), StringLookup.Get(-326485630), StringLookup.Get(-326485571), StringLookup.Get(-326485588),
                StringLookup.Get(-326485542), StringLookup.Get(-326485547), StringLookup.Get(-326485568), StringLookup.Get(-326485509), StringLookup.Get(-326485527), StringLookup.Get(-326485529),
                StringLookup.Get(-326485740), StringLookup.Get(-326485757), StringLookup.Get(-326485697), StringLookup.Get(-326485718), StringLookup.Get(-326485723), StringLookup.Get(-326485673),
                StringLookup.Get(-326485639), StringLookup.Get(-326485643), StringLookup.Get(-326485663), StringLookup.Get(-326485248), StringLookup.Get(-326485860), StringLookup.Get(-326485880),
                StringLookup.Get(-326485884), StringLookup.Get(-326485825), StringLookup.Get(-326485846), StringLookup.Get(-326485850), StringLookup.Get(-326485806)
            }
        },
        { LanguageTypes.Html, new List<string> { StringLookup.Get(-326485810), StringLookup.Get(-326485767), StringLookup.Get(-326485771), StringLookup.Get(-326485791), StringLookup.Get(-326485610), StringLookup.Get(-326485986), StringLookup.Get(-326486004) } },
        { LanguageTypes.Php, new List<string> { StringLookup.Get(-326485958) } },
        { LanguageTypes.Sql, new List<string> { StringLookup.Get(-326485963) } },
        { LanguageTypes.Python, new List<string> { StringLookup.Get(-326485969) } },
        { LanguageTypes.Pascal, new List<string> { StringLookup.Get(-326485926), StringLookup.Get(-326485931), StringLookup.Get(-326485952), StringLookup.Get(-326485893), StringLookup.Get(-326485898), StringLookup.Get(-326485919), StringLookup.Get(-326484068) } },
        { LanguageTypes.Ruby, new List<string> { StringLookup.Get(-326484074), StringLookup.Get(-326484095) } },
        { LanguageTypes.Perl, new List<string> { StringLookup.Get(-326484036) } },
        { LanguageTypes.Css, new List<string> { StringLookup.Get(-326484041), StringLookup.Get(-326484062), StringLookup.Get(-326484002) } },
        { LanguageTypes.Batch, new List<string> { StringLookup.Get(-326484022), StringLookup.Get(-326484028) } },
        { LanguageTypes.Shell, new List<string> { StringLookup.Get(-326483969), StringLookup.Get(-326483991), StringLookup.Get(-326483996) } },
        { LanguageTypes.Json, new List<string> { StringLookup.Get(-326484194), StringLookup.Get(-326484216) } },
        { LanguageTypes.Markdown, new List<string> { StringLookup.Get(-326484164), StringLookup.Get(-326484169) } }
    };

    /// <summary>
    /// Each of the 20 languages listed here appears once, so the reverse scan in GetLanguageName
    /// finds a single name. Custom has a name but no extension list.
    /// </summary>
    private static readonly Dictionary<string, LanguageTypes> languagesByName = new Dictionary<string, LanguageTypes>
    {
        { StringLookup.Get(-326497506), LanguageTypes.Text },
        { StringLookup.Get(-326497380), LanguageTypes.Cpp },
        { StringLookup.Get(-326497386), LanguageTypes.CSharp },
        { StringLookup.Get(-326497527), LanguageTypes.VisualBasic },
        { StringLookup.Get(-326497356), LanguageTypes.Java },
        { StringLookup.Get(-326497361), LanguageTypes.JavaScript },
        { StringLookup.Get(-326497476), LanguageTypes.Xml },
        { StringLookup.Get(-326497351), LanguageTypes.Html },
        { StringLookup.Get(-326497308), LanguageTypes.Php },
        { StringLookup.Get(-326484189), LanguageTypes.Sql },
        { StringLookup.Get(-326484130), LanguageTypes.Python },
        { StringLookup.Get(-326497283), LanguageTypes.Pascal },
        { StringLookup.Get(-326484146), LanguageTypes.Ruby },
        { StringLookup.Get(-326497302), LanguageTypes.Perl },
        { StringLookup.Get(-326497393), LanguageTypes.Css },
        { StringLookup.Get(-326484099), LanguageTypes.Batch },
        { StringLookup.Get(-326484118), LanguageTypes.Shell },
        { StringLookup.Get(-326484123), LanguageTypes.Custom },
        { StringLookup.Get(-326484336), LanguageTypes.Json },
        { StringLookup.Get(-326484349), LanguageTypes.Markdown }
    };

    public static LanguageTypes[] GetOrderedLanguages()
    {
        // The list holds 12 languages. Sql, Python, Ruby, Batch, Shell, Json, Markdown and Custom
        // are left out, so they never appear in GetLanguageNames.
        if (orderedLanguages == null)
        {
            orderedLanguages = new List<LanguageTypes>
            {
                LanguageTypes.CSharp,
                LanguageTypes.Cpp,
                LanguageTypes.Css,
                LanguageTypes.Html,
                LanguageTypes.Java,
                LanguageTypes.JavaScript,
                LanguageTypes.Pascal,
                LanguageTypes.Perl,
                LanguageTypes.Php,
                LanguageTypes.Text,
                LanguageTypes.VisualBasic,
                LanguageTypes.Xml
            };
        }
        // ToArray copies the list, so changes to the returned array do not reach the cache.
        return orderedLanguages.ToArray();
    }

    public static string[] GetLanguageNames()
    {
        if (languageNames == null)
        {
            languageNames = new List<string>();
            // Names follow the ordered list, so index i of the result names the language at index
            // i there.
            foreach (LanguageTypes language in GetOrderedLanguages())
            {
                languageNames.Add(GetLanguageName(language));
            }
        }
        return languageNames.ToArray();
    }

    public static LanguageTypes DetectLanguage(ComparedFile file)
    {
        bool byExtension;
        // The flag that says whether an extension matched is thrown away.
        return DetectLanguageFromFile(file, out byExtension);
    }

    public static LanguageTypes DetectLanguageFromFile(ComparedFile file, out bool byExtension)
    {
        // An explicit LanguageExt wins over the path's extension. Path.GetExtension keeps the
        // leading dot and gives an empty string when the path has no extension.
        string extension = string.IsNullOrEmpty(file.LanguageExt) ? Path.GetExtension(file.File) : file.LanguageExt;
        if (!string.IsNullOrEmpty(extension))
        {
            // Lower-casing makes the match case-insensitive. For example, "Main.CS" gives ".CS",
            // which becomes ".cs" before the lists are searched.
            extension = extension.ToLower();
            // Set before the search; it is reset to false below when no list contains the
            // extension.
            byExtension = true;
            // The first language whose list contains the extension is returned. List.Contains
            // compares strings ordinally, so the stored entries must already be lower case to
            // match.
            foreach (LanguageTypes language in extensions.Keys)
            {
                if (extensions[language].Contains(extension))
                {
                    return language;
                }
            }
        }
        byExtension = false;
        // With no extension or an unknown one, the content decides: XML content gives Xml and
        // anything else gives Text. The result is therefore never None or Custom.
        if (!XmlChecker.IsContentXmlFile(file.File))
        {
            return LanguageTypes.Text;
        }
        return LanguageTypes.Xml;
    }

    public static LanguageTypes GetLanguageByName(string name)
    {
        // A linear scan with ==, which is ordinal and case-sensitive. An unmatched or null name
        // gives Text, not an error.
        foreach (string key in languagesByName.Keys)
        {
            if (key == name)
            {
                return languagesByName[key];
            }
        }
        return LanguageTypes.Text;
    }

    public static string GetLanguageName(LanguageTypes language)
    {
        // A reverse lookup by value; a language with no name entry, such as None, yields an empty
        // string.
        foreach (string key in languagesByName.Keys)
        {
            if (languagesByName[key] == language)
            {
                return key;
            }
        }
        return string.Empty;
    }

    public static string GetDefaultExtension(string name)
    {
        // Unknown names resolve to Text, and Custom has no extension list. So a Custom name skips
        // the branch and gets the fallback, which is the same lookup as Text's only extension.
        LanguageTypes language = GetLanguageByName(name);
        IList<string> languageExtensions;
        if (language != LanguageTypes.None && extensions.TryGetValue(language, out languageExtensions))
        {
            // The first listed extension is returned, so reordering a list changes that language's
            // default.
            return languageExtensions[0];
        }
        return StringLookup.Get(-326491790);
    }
}
