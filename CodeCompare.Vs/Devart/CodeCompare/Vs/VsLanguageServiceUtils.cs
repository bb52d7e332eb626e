/*
 * Maps file extensions to Visual Studio language-service GUIDs, to editor factories with their
 * preferred views, and to behaviour flags that decide how a file may be opened. The tables are
 * built once, lazily, from the Visual Studio configuration registry by InitializeLanguages, which
 * the private accessors and most public queries reach first. Building reads language GUIDs per
 * extension, then applies a hard-coded flag table that mostly keeps only extensions that got a
 * GUID, then reads editors and their priorities, and finally derives GUID sets and the list of
 * user-visible language names. Frame-based queries combine these tables with the language of the
 * frame's text buffer and with whether the frame shows a code window or text view.
 */
using System;
using System.Collections.Generic;
using Microsoft;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;

namespace Devart.CodeCompare.Vs
{
    public static class VsLanguageServiceUtils
    {
        /// <summary>
        /// Editor factory GUIDs compared against a frame's editor type; TextEditorType is also the
        /// fallback editor that GetEditorInfo returns.
        /// </summary>
        public static readonly Guid TextEditorType = new Guid("{8B382828-6202-11d1-8870-0000F87579D2}");
        public static readonly Guid BinaryEditorType = new Guid("{25834150-CD7E-11D0-92DF-00A0C9138C45}");
        public static readonly Guid XmlEditorType = new Guid("{FA3CD31E-987B-443A-9B81-186104E8DAC1}");

        /// <summary>
        /// Fallback language GUID for any extension without a registered language, and the GUID
        /// forced for ".txt" when the registry lacks it.
        /// </summary>
        public static readonly Guid TextLanguageServiceGuid = new Guid("8239bec4-ee87-11d0-8c98-00c04fc2ab22");

        /// <summary>
        /// Extensions that get OpenViaXmlEditor at the end of initialization, but only when the
        /// flag table gave them no entry; repeated entries change nothing because each is added
        /// only if absent.
        /// </summary>
        private static readonly string[] useXmlForUnregisteredEditors = { ".bas", ".cls", ".frm", ".dob", ".dsr", ".pag", ".ctl", ".vb", ".asa", ".asp", ".asx", ".htm", ".html", ".stm", ".shtm", ".shtml", ".sct", ".srf", ".hta", ".htc", ".htm", ".html", ".aspx", ".js", ".vbs" };

        /// <summary>
        /// Candidate names for SupportedUserLanguageNames; a pair is kept only when its extension
        /// has an entry in extensionInfos after initialization.
        /// </summary>
        private static readonly Dictionary<string, string> allLanguageNameToExtensionDict =
            new Dictionary<string, string>
            {
                { "Assembler", ".asm" },
                { "C#", ".cs" },
                { "C++", ".cpp" },
                { "HTML", ".html" },
                { "Pascal", ".pas" },
                { "PHP", ".php" },
                { "Python", ".py" },
                { "SQL", ".sql" },
                { "Text", ".txt" },
                { "Visual Basic", ".vb" },
                { "XML", ".xml" },
                { "JavaScript", ".js" },
                { "TypeScript",".ts" }
                }; 

        /// <summary>
        /// Behaviour flags keyed by extension exactly as written in the flag table, plus the
        /// XML-editor fallbacks.
        /// </summary>
        private static readonly Dictionary<string, ExtensionInfo> extensionInfos = new Dictionary<string, ExtensionInfo>();
        /// <summary>
        /// Lower-cased extension from the registry mapped to its language-service GUID; project
        /// extensions fall back to the XML language and ".txt" to the text language.
        /// </summary>
        private static readonly Dictionary<string, Guid> extensionToLanguageGuid = new Dictionary<string, Guid>();
        /// <summary>
        /// Lower-cased dotted extension mapped to the registered editor with the highest priority
        /// and the logical view chosen for it.
        /// </summary>
        private static readonly Dictionary<string, EditorInfo> editorInfos = new Dictionary<string, EditorInfo>();
        /// <summary>
        /// Language GUIDs of registered extensions whose flags include OpenViaDefaultEditor.
        /// </summary>
        private static readonly HashSet<Guid> languagesGuidsForDefaultEditors = new HashSet<Guid>();
        /// <summary>
        /// Language GUIDs of registered extensions whose flags include Clonable;
        /// IsNewWindowSupported tests membership here.
        /// </summary>
        private static readonly HashSet<Guid> languagesGuidsForClonableEditors = new HashSet<Guid>();
        private static readonly Dictionary<string, string> languageNameToExtensionDict = new Dictionary<string, string>();
        /// <summary>
        /// Editor factory GUIDs that registered at least one extension flagged
        /// OpenViaDefaultEditor.
        /// </summary>
        private static readonly HashSet<Guid> guidsForDefaultEditors = new HashSet<Guid>();

        private static string[] supportedLanguageNames;

        /// <summary>
        /// Set at the very start of InitializeLanguages, so initialization runs at most once per
        /// process even when it ends early.
        /// </summary>
        private static bool isInitialized;

        /// <summary>
        /// Names keep the enumeration order of languageNameToExtensionDict; when the registry
        /// yields no language GUIDs this is just "Text".
        /// </summary>
        public static string[] SupportedUserLanguageNames
        {
            get
            {
                InitializeLanguages();
                return supportedLanguageNames;
            }
        }

        /// <summary>
        /// The extension is not lower-cased here while the keys are, so ".CS" misses and yields the
        /// text editor with the text view, the same as an unknown or empty extension.
        /// </summary>
        public static Guid GetEditorInfo(string languageExt, out Guid viewGuid)
        {
            if (!string.IsNullOrEmpty(languageExt) &&
                EditorInfos.TryGetValue(languageExt, out var ed))
            {
                viewGuid = ed.View;
                return ed.Editor;
            }

            viewGuid = VSConstants.LOGVIEWID_TextView;
            return TextEditorType;
        }

        /// <summary>
        /// All three tests must pass: the frame's editor factory registered a default-editor
        /// extension, the buffer's language is in the default-editor set, and the frame has a code
        /// window or text view.
        /// </summary>
        public static bool IsDefaultEditorSupported(IVsWindowFrame docFrame)
        {
            return
                guidsForDefaultEditors.Contains(VsDocumentUtils.GetDocumentEditorTypeGuid(docFrame))
                && IsDefaultEditorSupported(GetLanguageServiceGuidByFrame(docFrame)) && IsTextOrCodeWindow(docFrame);
        }

        /// <summary>
        /// The lookup uses the extension as given, so case must match the flag table; a null
        /// extension throws from the dictionary lookup.
        /// </summary>
        public static bool IsDefaultEditorSupported(string languageExt)
        {
            return
                ExtensionInfos.TryGetValue(languageExt, out var extInfo) &&
                extInfo.HasFlag(ExtensionInfo.OpenViaDefaultEditor);
        }

        /// <summary>
        /// Falls back to TextLanguageServiceGuid when ".xml" has no registered language.
        /// </summary>
        public static Guid XmlLanguageServiceGuid => GetLanguageServiceGuidByExtension(".xml");

        /// <summary>
        /// A frame can get a new window only when its buffer language belongs to a Clonable
        /// extension and it shows a code window or text view; a frame without a text buffer yields
        /// Guid.Empty and fails.
        /// </summary>
        public static bool IsNewWindowSupported(IVsWindowFrame docFrame)
        {
            return IsNewWindowSupported(
                    GetLanguageServiceGuidByFrame(docFrame)) && IsTextOrCodeWindow(docFrame);
        }

        /// <summary>
        /// Only the extensions from useXmlForUnregisteredEditors that the flag table left without
        /// an entry carry this flag.
        /// </summary>
        public static bool ShouldBeOpenedWithXmlEditor(string languageExt)
        {
            return
                ExtensionInfos.TryGetValue(languageExt, out var extInfo) &&
                extInfo.HasFlag(ExtensionInfo.OpenViaXmlEditor);
        }

        /// <summary>
        /// Each private accessor below runs initialization before handing out its backing field, so
        /// code that reads a field directly depends on an earlier call having built the tables.
        /// </summary>
        private static Dictionary<string, ExtensionInfo> ExtensionInfos
        {
            get
            {
                InitializeLanguages();
                return extensionInfos;
            }
        }

        private static Dictionary<string, string> LanguageNameToExtensionDict
        {
            get
            {
                InitializeLanguages();
                return languageNameToExtensionDict;
            }
        }

        private static HashSet<Guid> LanguagesGuidsForDefaultEditors
        {
            get
            {
                InitializeLanguages();
                return languagesGuidsForDefaultEditors;
            }
        }

        private static HashSet<Guid> LanguagesGuidsForClonableEditors
        {
            get
            {
                InitializeLanguages();
                return languagesGuidsForClonableEditors;
            }
        }

        private static Dictionary<string, Guid> ExtensionToLanguageGuid
        {
            get
            {
                InitializeLanguages();
                return extensionToLanguageGuid;
            }
        }

        private static Dictionary<string, EditorInfo> EditorInfos
        {
            get
            {
                InitializeLanguages();
                return editorInfos;
            }
        }

        private static HashSet<Guid> GuidsForDefaultEditors
        {
            get
            {
                InitializeLanguages();
                return guidsForDefaultEditors;
            }
        }

        /// <summary>
        /// True for ".json", and for ".js" only when the Visual Studio version reported by VsUtils
        /// is 15, provided the extension has a registered language.
        /// </summary>
        public static bool ShouldSetJSLanguage(string languageExt)
        {
            return ExtensionInfos.TryGetValue(languageExt, out var v) && v.HasFlag(ExtensionInfo.SetJSLanguage);
        }

        /// <summary>
        /// Only ".xaml" carries SetXmlLanguage in the flag table.
        /// </summary>
        public static bool ShouldSetXMLLanguage(string languageExt)
        {
            return
                ExtensionInfos.TryGetValue(languageExt, out var extInfo) &&
                extInfo.HasFlag(ExtensionInfo.SetXmlLanguage);
        }

        public static bool ShouldBeOpenedWithDefaultView(string languageExt)
        {
            return
                ExtensionInfos.TryGetValue(languageExt, out var extInfo) &&
                extInfo.HasFlag(ExtensionInfo.OpenViaDefaultView);
        }

        /// <summary>
        /// Matches the ".tc..." extensions, which are added whether or not a language is registered
        /// for them.
        /// </summary>
        public static bool ShouldBeSlientlyClosed(string languageExt)
        {
            return
                ExtensionInfos.TryGetValue(languageExt, out var extInfo) &&
                extInfo.HasFlag(ExtensionInfo.CloseSilentlyOnFailure);
        }

        public static bool IsTextEditor(IVsWindowFrame docFrame)
        {
            return VsDocumentUtils.GetDocumentEditorTypeGuid(docFrame, true) == TextEditorType;
        }

        /// <summary>
        /// Wraps the overload that reports registration and discards that result, keeping the
        /// content-based fallback for unregistered extensions.
        /// </summary>
        public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath)
        {
            return GetLanguageServiceGuidByExtension(languageExt, filePath, out var _);
        }

        /// <summary>
        /// Unregistered extensions are classified by content: for example ".foo" on a file whose
        /// content XmlChecker recognises as XML gives XmlLanguageServiceGuid, otherwise the text
        /// GUID.
        /// </summary>
        public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath, out bool isRegistered)
        {
            var guid = GetLanguageServiceGuidByExtension(languageExt, out isRegistered);

            return isRegistered
                ? guid
                : Devart.FileCompare.XmlChecker.IsContentXmlFile(filePath)
                    ? XmlLanguageServiceGuid
                    : TextLanguageServiceGuid;
        }

        public static Guid GetLanguageServiceGuidByExtension(string languageExt)
        {
            return GetLanguageServiceGuidByExtension(languageExt, out bool _);
        }

        /// <summary>
        /// Lower-cases first, so ".CS" finds the ".cs" GUID; an unknown ".foo" returns the text
        /// GUID with isRegistered false, while ".txt" always counts as registered; a null extension
        /// throws on the lower-casing.
        /// </summary>
        public static Guid GetLanguageServiceGuidByExtension(string languageExt, out bool isRegistered)
        {
            languageExt = languageExt.ToLowerInvariant();
            isRegistered = true;

            if (!ExtensionToLanguageGuid.TryGetValue(languageExt, out var guid))
            {
                if (languageExt.ToLowerInvariant() != ".txt")
                    isRegistered = false;
                
                guid = TextLanguageServiceGuid;
            }

            return guid;
        }

        /// <summary>
        /// Starts from the text GUID and lets DocData overwrite it through the out parameter, so a
        /// null editor or DocData yields the text language.
        /// </summary>
        public static Guid GetLanguageServiceGuidByEditor(VsEditorAdapter editor)
        {
            var guid = TextLanguageServiceGuid;
            if (editor?.DocData != null)
            {
                editor.DocData.GetLanguageServiceID(out guid);
            }
            return guid;
        }

        /// <summary>
        /// Exact-name match against the filtered table; unknown names, or any name when
        /// initialization found no languages except "Text", give an empty string.
        /// </summary>
        public static string GetLanguageServiceExtension(string languageName)
        {
            if (LanguageNameToExtensionDict.ContainsKey(languageName))
                return LanguageNameToExtensionDict[languageName];

            return string.Empty;
        }

        /// <summary>
        /// Scans names in dictionary order and returns the first whose extension resolves to the
        /// GUID; when the GUID equals the one resolved for ".xaml", the "XML" name also matches, so
        /// XAML buffers report "XML".
        /// </summary>
        public static string GetLanguageServiceName(Guid langGuid)
        {
            var chkIfXaml = langGuid == GetLanguageServiceGuidByExtension(".xaml");

            foreach (var item in LanguageNameToExtensionDict)
            {
                if (GetLanguageServiceGuidByExtension(item.Value) == langGuid
                    || (chkIfXaml && item.Value == ".xml"))
                    return item.Key;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Guid.Empty when the frame has no text buffer, which fails every GUID-set test in
        /// this class.
        /// </summary>
        public static Guid GetLanguageServiceGuidByFrame(IVsWindowFrame docFrame)
        {
            var langServiceGuid = Guid.Empty;
            var textBuffer = VsDocumentUtils.GetTextBuffer(docFrame);
            textBuffer?.GetLanguageServiceID(out langServiceGuid);
            return langServiceGuid;
        }

        private static void FillExtensionInfos(ExtensionInfo extensionInfo, params string[] extensions)
        {
            FillExtensionInfos(extensionInfo, false, extensions);
        }

        /// <summary>
        /// With dontCheck false an extension is kept only if a language GUID was read for it, so
        /// this must run after ReadExtensionToLanguageGuids; Add throws on a repeated key, so each
        /// extension may appear only once across the whole table.
        /// </summary>
        private static void FillExtensionInfos(ExtensionInfo extensionInfo, bool dontCheck, params string[] extensions)
        {
            foreach (var extention in extensions)
            {
                if (dontCheck || extensionToLanguageGuid.ContainsKey(extention))
                    extensionInfos.Add(extention, extensionInfo);
            }
        }

        /// <summary>
        /// Hard-coded behaviour flags per extension; entries with ExtensionInfo.None still matter
        /// because an entry keeps an extension out of the XML-editor fallback and lets its language
        /// name be offered.
        /// </summary>
        private static void FillExtensionInfos()
        {
            // Image and binary extensions are added unconditionally, since they may have no
            // registered language.
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditor, true,
                ".jpg",
                ".bmp",
                ".jpeg",
                ".png",
                ".ico",
                ".cur",
                ".dib",
                ".acm",
                ".ime",
                ".ocx",
                ".scr",
                ".tsp");

            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".txt",
                ".xml",
                ".config");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".c",
                ".cc",
                ".cpp",
                ".cxx",
                ".h",
                ".hh",
                ".hpp",
                ".hxx",
                ".inl",
                ".tlh",
                ".tli",
                ".odl",
                ".idl",
                ".odh");

            FillExtensionInfos(ExtensionInfo.Clonable | ExtensionInfo.SetXmlLanguage,
                ".xaml");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".cs");

            // The Visual Basic family becomes clonable only when the Visual Studio version
            // reported by VsUtils is above 10.
            FillExtensionInfos(VsUtils.GetVSVersion() > 10 ? ExtensionInfo.OpenViaDefaultEditorClonable : ExtensionInfo.OpenViaDefaultEditor,
                ".bas", ".cls", ".frm", ".dob", ".dsr", ".pag", ".ctl", ".vb");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".fs");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".pas");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".py");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".php");
            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditorClonable,
                ".asm", ".inc", ".s");
            // On version 10 or lower these style-sheet and TypeScript extensions still get an
            // entry, but with no flags.
            FillExtensionInfos(VsUtils.GetVSVersion() > 10 ? ExtensionInfo.OpenViaDefaultEditorClonable : ExtensionInfo.None,
                ".css", ".scss", ".less", ".ts");

            // Worked cases: version 15 gives OpenViaDefaultEditor, Clonable and SetJSLanguage;
            // version 11 gives the first two; version 10 gives OpenViaDefaultEditor alone.
            var infoForJsAndSimilar = ExtensionInfo.OpenViaDefaultEditor;

            if (VsUtils.GetVSVersion() > 10)
                infoForJsAndSimilar |= ExtensionInfo.Clonable;

            if (VsUtils.GetVSVersion() == 15)
                infoForJsAndSimilar |= ExtensionInfo.SetJSLanguage;

            FillExtensionInfos(infoForJsAndSimilar, ".js");

            const ExtensionInfo infoForHtml = ExtensionInfo.OpenViaDefaultEditor;
            // Entries written without a leading dot are kept only if the registry has the same
            // undotted key.
            FillExtensionInfos(infoForHtml,
                ".cshtml", ".vbhtml", "asa", "asp", "asx", "htm", "html", "stm", "shtm", "shtml", "sct", "srf", "hta", "htc", ".htm", ".html", ".aspx", ".vbs");

            // No flags, but the entry lets "SQL" appear among supported language names when ".sql"
            // is registered.
            FillExtensionInfos(ExtensionInfo.None, ".sql");

            FillExtensionInfos(ExtensionInfo.CloseSilentlyOnFailure, true, ".tcpou", ".tcdut", ".tclmo", ".tcgvl", ".tcio", ".tcvis", ".tcipo", ".tctlo", ".tcvmo");

            FillExtensionInfos(ExtensionInfo.OpenViaDefaultEditor | ExtensionInfo.SetJSLanguage, ".json");
        }

        /// <summary>
        /// Reads each editor subkey named by a GUID, taking its Extensions values as
        /// extension-to-priority pairs and its LogicalViews as candidate views; any exception
        /// abandons the rest of that editor, though entries already stored stay.
        /// </summary>
        private static void ReadEditorInfos()
        {
            // fill VS editor stuff

            using (RegistryKey rkSharedEditors = VsUtils.OpenConfigurationRegistryKey("Editors"))
            {
                if (rkSharedEditors != null)
                {
                    foreach (var subkeyName in rkSharedEditors.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey rkEditorExtensions = rkSharedEditors.OpenSubKey(subkeyName + "\\Extensions"))
                            {
                                if (rkEditorExtensions != null)
                                {
                                    // A subkey name that is not a GUID throws FormatException here
                                    // and the whole editor is skipped by the catch below.
                                    Guid editorGuid = new Guid(subkeyName);
                                    bool isDefEditor = false;

                                    foreach (string subsubkeyName in rkEditorExtensions.GetValueNames())
                                    {
                                        if (!string.IsNullOrEmpty(subsubkeyName))
                                        {
                                            string extKey = '.' + subsubkeyName.ToLowerInvariant();
                                            
                                            // Once one extension qualifies the editor stays
                                            // marked; the call re-enters initialization, which
                                            // returns at once because the flag is already set, and
                                            // reads the flag table filled just before.
                                            if (!isDefEditor)
                                                isDefEditor = IsDefaultEditorSupported(extKey);

                                            // The priority value is cast straight to int, so a
                                            // value that is not a DWORD throws and ends this
                                            // editor's processing.
                                            EditorInfo ei = new EditorInfo
                                            {
                                                Editor = editorGuid,
                                                View = VSConstants.LOGVIEWID_Primary,
                                                Priority = (int)rkEditorExtensions.GetValue(subsubkeyName)
                                            };

                                            using (RegistryKey rkLogicalViews = rkSharedEditors.OpenSubKey(subkeyName + "\\LogicalViews"))
                                            {
                                                if (rkLogicalViews != null)
                                                {
                                                    // The unnamed default value maps to Guid.Empty; the
                                                    // view preference is TextView, then Code, else
                                                    // Primary.
                                                    Guid[] logicalViewGuids = Array.ConvertAll(rkLogicalViews.GetValueNames(), s => string.IsNullOrEmpty(s) ? Guid.Empty : new Guid(s));

                                                    if (Array.IndexOf(logicalViewGuids, VSConstants.LOGVIEWID_TextView) >= 0)
                                                        ei.View = VSConstants.LOGVIEWID_TextView;
                                                    else if (Array.IndexOf(logicalViewGuids, VSConstants.LOGVIEWID_Code) >= 0)
                                                        ei.View = VSConstants.LOGVIEWID_Code;
                                                }
                                            }

                                            // choosing the editor with highest priority
                                            if (!editorInfos.TryGetValue(extKey, out var prevEditorInfo) ||
                                                (ei.Priority > prevEditorInfo.Priority))
                                                editorInfos[extKey] = ei;
                                        }
                                    }

                                    // The factory GUID is recorded only after all its extensions
                                    // were processed without an exception.
                                    if (isDefEditor) 
                                        guidsForDefaultEditors.Add(editorGuid);
                                }
                            }
                        }
                        catch
                        {
                            // skip
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if at least one extension under "Languages\File Extensions" had a
        /// parseable GUID as its default value; the project-extension and ".txt" additions do not
        /// change the result.
        /// </summary>
        private static bool ReadExtensionToLanguageGuids()
        {
            bool res = false;

            using (RegistryKey rkLanguages = VsUtils.OpenConfigurationRegistryKey(@"Languages\File Extensions"))
            {
                if (rkLanguages != null)
                {
                    foreach (var subkeyName in rkLanguages.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey rkLanguage = rkLanguages.OpenSubKey(subkeyName))
                            {
                                if (Guid.TryParse(rkLanguage.GetValue(string.Empty) as string, out Guid langGuid))
                                {
                                    // Lower-casing merges names that differ only in case, and the
                                    // later subkey wins.
                                    extensionToLanguageGuid[subkeyName.ToLowerInvariant()] = langGuid;
                                    res = true;
                                }
                            }
                        }
                        catch
                        {
                            // skip
                        }
                    }
                }
            }

            // fill possible project extensions
            if (extensionToLanguageGuid.TryGetValue(".xml", out Guid xmlLang))
            {
                // Each project's PossibleProjectExtensions list, for example "csproj;vbproj",
                // becomes ".csproj" and ".vbproj" mapped to the XML language unless the extension
                // already has a language or the part is "exe".
                using (RegistryKey rkProjects = VsUtils.OpenConfigurationRegistryKey("Projects"))
                {
                    if (rkProjects != null)
                    {
                        foreach (var subkeyName in rkProjects.GetSubKeyNames())
                        {
                            using (RegistryKey rkProject = rkProjects.OpenSubKey(subkeyName, false))
                            {
                                string extsStr = rkProject.GetValue("PossibleProjectExtensions") as string;

                                if (extsStr != null)
                                {
                                    foreach (string extPartStr in extsStr.Split(';'))
                                    {
                                        string extKey = '.' + extPartStr.Trim().ToLowerInvariant();

                                        if (extPartStr != "exe" && !extensionToLanguageGuid.ContainsKey(extKey))
                                            extensionToLanguageGuid[extKey] = xmlLang;
                                    }
                                }
				            }
                        }
                    }
                }
            }

            // Guarantees ".txt" always resolves, which is why it never reports as unregistered.
            if (!extensionToLanguageGuid.ContainsKey(".txt"))
                extensionToLanguageGuid[".txt"] = TextLanguageServiceGuid;

            return res;
        }

        /// <summary>
        /// Order matters: language GUIDs first, then flags that are filtered by them, then editors
        /// that consult the flags, then the derived sets and names.
        /// </summary>
        private static void InitializeLanguages()
        {
            if (!isInitialized)
            {
                // Set before any work so the re-entrant calls made during building return
                // immediately instead of recursing.
                isInitialized = true;

                // With no registry languages the flag, editor and GUID tables stay empty and only
                // "Text" is offered.
                if (!ReadExtensionToLanguageGuids())
                {
                    // no information found
                    supportedLanguageNames = new string[] { "Text" };
                    languageNameToExtensionDict["Text"] = ".txt";

                    return;
                }

                FillExtensionInfos();
                ReadEditorInfos();

                // filling all sorts of stuff
                foreach (var pair in extensionInfos)
                {
                    var ext = pair.Key;
                    var info = pair.Value;
                    
                    // Entries added without a registration check contribute to the GUID sets only
                    // if their extension does have a language.
                    var guid = GetLanguageServiceGuidByExtension(ext, out bool isRegistered);

                    if (isRegistered)
                    {
                        if (info.HasFlag(ExtensionInfo.Clonable))
                            languagesGuidsForClonableEditors.Add(guid);
                        if (info.HasFlag(ExtensionInfo.OpenViaDefaultEditor))
                            languagesGuidsForDefaultEditors.Add(guid);
                    }
                }

                // Runs after the GUID sets are built, so these XML-editor fallbacks never enter
                // the default-editor or clonable sets.
                foreach (var ext in VsLanguageServiceUtils.useXmlForUnregisteredEditors)
                {
                    if (!extensionInfos.ContainsKey(ext))
                        extensionInfos[ext] = ExtensionInfo.OpenViaXmlEditor;
                }

                foreach (var pair in allLanguageNameToExtensionDict)
                {
                    if (extensionInfos.ContainsKey(pair.Value))
                        languageNameToExtensionDict.Add(pair.Key, pair.Value);
                }

                // The array is sized from the filtered dictionary and filled in its enumeration
                // order, so every slot receives a name.
                supportedLanguageNames = new string[languageNameToExtensionDict.Count];

                int j = 0;
                foreach (var pair in languageNameToExtensionDict)
                    if (extensionInfos.ContainsKey(pair.Value))
                        supportedLanguageNames[j++] = pair.Key;
            }
        }

        private static bool IsNewWindowSupported(Guid langGuid)
        {
            return LanguagesGuidsForClonableEditors.Contains(langGuid);
        }

        private static bool IsDefaultEditorSupported(Guid langGuid)
        {
            return LanguagesGuidsForDefaultEditors.Contains(langGuid);
        }

        /// <summary>
        /// A frame counts when either a code window or a text view can be obtained from it.
        /// </summary>
        private static bool IsTextOrCodeWindow(IVsWindowFrame docFrame)
        {
            return VsDocumentUtils.GetCodeWindow(docFrame) != null || VsDocumentUtils.GetTextView(docFrame) != null;
        }

        /// <summary>
        /// Registry data for one extension: the editor factory, the logical view to open it with,
        /// and the priority used to pick between competing editors.
        /// </summary>
        private class EditorInfo
        {
            public Guid Editor { get; set; }
            public Guid View { get; set; }
            public int Priority { get; set; }
        }

        /// <summary>
        /// Powers of two so flags combine; the two combined members are shorthands tested bit by
        /// bit with HasFlag.
        /// </summary>
        [Flags]
        private enum ExtensionInfo
        {
            None = 0,
            OpenViaDefaultEditor = 1,
            Clonable = 2,
            OpenViaDefaultView = 4,
            OpenViaXmlEditor = 8,
            SetXmlLanguage = 16,
            CloseSilentlyOnFailure = 32,

            SetJSLanguage = 64,

            OpenViaDefaultEditorClonable = OpenViaDefaultEditor | Clonable,
            OpenViaDefaultViewClonable = OpenViaDefaultView | Clonable
        }
    }
}
