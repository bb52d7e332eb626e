using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Devart.Shell.Compare;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Interfaces;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// VS Language service utilities
	/// </summary>
	public static class VsLanguageServiceUtils
	{
		#region Private fields
		private static string[] _supportedUserLanguageNames;
		/// <summary>
		/// Set once Initialize starts and never cleared. The registry is read once per process, and
		/// later registry changes are not seen.
		/// </summary>
		private static bool _initialized;
		#endregion

		#region Predefined Guids to use as language service ids and editor gui types

		/// <summary>
		/// Designates VS text editor factory
		/// </summary>
		public static readonly Guid TextEditorType = new Guid(@"8C3963E3-00BB-4b10-A2DC-23F352AE2018");

		/// <summary>
		/// Designates VS binary editor factory
		/// </summary>
		public static readonly Guid BinaryEditorType = new Guid(@"{B87E0986-3E45-4b73-8804-E30AFFC1EA77}");

		/// <summary>
		/// Designates VS Xml editor factory
		/// </summary>
		public static readonly Guid XmlEditorType = new Guid(@"7E27A501-B969-4749-8BD9-78FA44C0C2B1");

		/// <summary>
		/// Designates Text language service
		/// </summary>
		public static readonly Guid TextLanguageServiceGuid = new Guid(@"{AD7BC989-2726-483d-BC49-0964D3F9CE7A}");

		#endregion

		#region Supported known VS languages

		/// <summary>
		/// Any of these still absent from supportedExtensions after the fill steps gets
		/// OpenViaXmlEditor. Duplicate entries are harmless because that step assigns by indexer.
		/// </summary>
		static readonly string[] _supportedKnownLanguages = {
			"csproj", "csx", "libcs", "suo", "sln", "xaml", "resharper", "vb",
			"libvb", "vbproj", "inc", "vbs", "sql", "dsr", "builds", "searchproduct",
			"tsx", "d.ts", "jscript", "jsonp", "vbs", "sql", "esproj", "ts", "configure",
		};
		#endregion

		#region Internal classes and enumurations

		#region Extension info flag enumeration
		/// <summary>
		/// Flags, applied to the file extension, to be supported by VS
		/// </summary>
		[Flags]
		enum ExtensionInfo
		{
			/* Default value */
			/// <summary>
			/// No flag. The default value.
			/// </summary>
			None = 0,

			/* Open via default editor factory */
			/// <summary>
			/// Open via default editor factory.
			/// </summary>
			OpenViaDefaultEditor = 1,

			/* Open via default editor factory and clone editor window  */
			/// <summary>
			/// Open via default editor factory and clone editor window.
			/// </summary>
			Clonable = 2,

			/// <summary>
			/// OpenViaDefaultEditor combined with Clonable.
			/// <see cref="OpenViaDefaultEditor"/>
			/// </summary>
			OpenViaDefaultEditorClonable = OpenViaDefaultEditor | Clonable,

			/* Open via default view. View may vary depending on OS/VS versions. */
			/// <summary>
			/// Open via default view. View may vary depending on OS/VS versions.
			/// </summary>
			OpenViaDefaultView = 4,

			/// <summary>
			/// OpenViaDefaultView combined with Clonable.
			/// <see cref="OpenViaDefaultView"/>
			/// </summary>
			OpenViaDefaultViewClonable = OpenViaDefaultView | Clonable,

			/* Open via XML editor factory in XML view. */
			/// <summary>
			/// Open via XML editor factory in XML view.
			/// </summary>
			OpenViaXmlEditor = 8,

			/* Set XML language explicitly */
			/// <summary>
			/// Set XML language explicitly.
			/// </summary>
			SetXmlLanguage = 16,

			/* Silently fail to open, no message showed */
			/// <summary>
			/// Silently fail to open, no message showed.
			/// </summary>
			CloseSilentlyOnFailure = 32,

			/* Set JS language explicitly */
			/// <summary>
			/// Set JS language explicitly.
			/// </summary>
			SetJSLanguage = 64
		}
		#endregion
		#endregion

		#region Public members and properties

		/// <summary>
		/// Gets supported langauge names
		/// </summary>
		public static string[] SupportedUserLanguageNames
		{
			get
			{
				// Fills every static map on first access.
				Initialize();
				return _supportedUserLanguageNames;
			}
		}

		/// <summary>
		/// Gets XML language guid
		/// Used to obtain Xml language files that haven't .xml extensions but are declared in Xml language
		/// </summary>
		public static Guid XmlLanguageServiceGuid
		{
			// Resolves through the registry entry for "xml". If that entry is absent, this yields
			// the Text language service guid.
			get { return GetLanguageServiceGuidByExtension("xml"); }
		}

        /// <summary>
        /// Each getter calls Initialize first. Only code already running inside Initialize may read
        /// the backing fields directly.
        /// </summary>
        static Dictionary<string, ExtensionInfo> GetSupportedExtensions()
        {
            Initialize();
            return supportedExtensions;
        }

        static Dictionary<string, string> GetLanguageServiceExtensions()
        {
            Initialize();
            return languageServiceExtensions;
        }

        static HashSet<Guid> GetSupportedDefaultViewLanguageGuids()
        {
            Initialize();
            return supportedDefaultViewLanguageGuids;
        }

        static HashSet<Guid> GetSupportedCloneableLanguageGuids()
        {
            Initialize();
            return supportedCloneableLanguageGuids;
        }

        static Dictionary<string, Guid> GetRegisteredLanguageServiceExtensions()
        {
            Initialize();
            return registeredLanguageServiceExtensions;
        }

        static Dictionary<string, EditorInfo> GetEditorFactoryMap()
        {
            Initialize();
            return editorFactoryMap;
        }

        static HashSet<Guid> GetSupportedEditorFactoryGuids()
        {
            Initialize();
            return supportedEditorFactoryGuids;
        }
        #endregion

        #region Public API

        /// <summary>
		/// Gets editor CLSID by language extension.
		/// Editor CLSID is its GUID_TextEditorFactory.
		/// Parameter viewGuid is set to logical view GUID matched to the editor CLSID.
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <param name="viewGuid"></param>
		/// <returns></returns>
		public static Guid GetEditorInfo(string languageExt, out Guid viewGuid)
		{
			EditorInfo item;
			// A null or empty extension skips the lookup. Map keys are "." plus the lower-cased
			// registry value name, and the match is case-sensitive.
			if (!String.IsNullOrEmpty(languageExt) &&
				(GetEditorFactoryMap().TryGetValue(languageExt, out item)))
			{
				viewGuid = item.GetViewGuid();
				// Holds the package guid from the Packages key that won on priority.
				return item.GetLanguageGuid();
			}

			// Null, empty or unmapped extensions fall back to the text editor factory and the text
			// logical view.
			viewGuid = VSConstants.LOGVIEWID_TextView;
			return TextEditorType; // Use default text editor CLSID
		}

		/// <summary>
		/// Gets true if a doc frame can be opened via default editor factory of VS
		/// </summary>
		/// <param name="docFrame"></param>
		/// <returns></returns>
		public static bool IsDefaultEditorSupported(IVsWindowFrame docFrame)
		{
			// Short-circuits in this order, so the frame's text buffer and views are queried only
			// after its editor factory guid is found in the supported set.
			return
				GetSupportedEditorFactoryGuids().Contains(VsDocumentUtils.GetEditorGuid(docFrame)) &&
				IsDefaultViewLanguage(GetLanguageServiceGuidByFrame(docFrame)) &&
				IsEditDocumentFactoryCreationAvailable(docFrame);
		}

		/// <summary>
		/// Gets true if a language file with specified extension can be opened via default editor factory of VS
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
		public static bool IsDefaultEditorSupported(string languageExt)
		{
			ExtensionInfo extInfo;
			// Exact, case-sensitive lookup with no lower-casing. A null extension makes
			// TryGetValue throw ArgumentNullException.
			return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
				(extInfo & ExtensionInfo.OpenViaDefaultEditor) != 0;
		}

		/// <summary>
		/// Gets true if a doc frame can be opened via new frame VS
		/// </summary>
		/// <param name="docFrame"></param>
		/// <returns></returns>
		public static bool IsNewWindowSupported(IVsWindowFrame docFrame)
		{
			return
				IsCloneableLanguage(GetLanguageServiceGuidByFrame(docFrame)) &&
				IsEditDocumentFactoryCreationAvailable(docFrame);
		}

		/// <summary>
		/// Gets true if a language file with specified extension has to be opened via default XML editor factory of VS
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
        public static bool ShouldBeOpenedWithXmlEditor(string languageExt)
        {
            ExtensionInfo extInfo;
            return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
                (extInfo & ExtensionInfo.OpenViaXmlEditor) != 0;
        }

		/// <summary>
		/// Gets true if a language file with specified extension has to be opened
		/// as JavaScript file explicitly
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
		public static bool ShouldSetJSLanguage(string languageExt)
		{
			ExtensionInfo extInfo;
			return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
				(extInfo & ExtensionInfo.SetJSLanguage) != 0;
		}

		/// <summary>
		/// Gets true if a language file with specified extension has to be opened
		/// as XML file explicitly
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
		public static bool ShouldSetXMLLanguage(string languageExt)
		{
			ExtensionInfo extInfo;
			return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
				(extInfo & ExtensionInfo.SetXmlLanguage) != 0;
		}

		/// <summary>
		/// Gets true if a language file with specified extension has to be opened
		/// via default view of VS editor
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
        public static bool ShouldBeOpenedWithDefaultView(string languageExt)
        {
            ExtensionInfo extInfo;
            return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
                (extInfo & ExtensionInfo.OpenViaDefaultView) != 0;
        }

        /// <summary>
        /// Gets true if a language file with specified extension has to be silently closed
        /// </summary>
        /// <param name="languageExt">
        /// Shall be specified without a leading period.
        /// </param>
        /// <returns></returns>
        public static bool ShouldBeSlientlyClosed(string languageExt)
        {
            ExtensionInfo extInfo;
            return GetSupportedExtensions().TryGetValue(languageExt, out extInfo) &&
                (extInfo & ExtensionInfo.CloseSilentlyOnFailure) != 0;
        }

		/// <summary>
		/// Gets true if a doc frame can be opened via text editor factory of VS
		/// </summary>
		/// <param name="docFrame"></param>
		/// <returns></returns>
        public static bool IsTextEditor(IVsWindowFrame docFrame)
        {
            return (VsDocumentUtils.GetEditorGuidWithFallback(docFrame, true) == TextEditorType);
        }

		/// <summary>
		/// Gets language service CLSID by language extension
		/// If corresponding language service isn't registered in VS then defaults to 
		/// 'Text' language service CLSID
		/// </summary>
		/// <param name="languageExt">
		/// Shall be specified without a leading period.
		/// </param>
		/// <returns></returns>
		public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath)
		{
			bool isRegistered;
			return GetLanguageServiceGuidByExtension(languageExt, filePath, out isRegistered);
		}

		public static Guid GetLanguageServiceGuidByExtension(string languageExt, string filePath, out bool isRegistered)
		{
			// Only extensions missing from the registered map fall through to sniffing the file's
			// content for XML.
			Guid result = GetLanguageServiceGuidByExtension(languageExt, out isRegistered);
			if (isRegistered)
			{
				return result;
			}

			// language extension group by own content
			if (!XmlChecker.IsContentXmlFile(filePath))
				return TextLanguageServiceGuid;

			return XmlLanguageServiceGuid;
		}

		public static Guid GetLanguageServiceGuidByExtension(string languageExt)
		{
			bool isRegistered;
			return GetLanguageServiceGuidByExtension(languageExt, out isRegistered);
		}

		public static Guid GetLanguageServiceGuidByExtension(string languageExt, out bool isRegistered)
		{
			// Registered keys are stored lower-cased, so the lookup is case-insensitive. A null
			// extension throws NullReferenceException here.
			languageExt = languageExt.ToLowerInvariant();
			isRegistered = true;

			Guid result;
			if (!GetRegisteredLanguageServiceExtensions().TryGetValue(languageExt, out result))
			{
				// "config" counts as registered even when missing. After Initialize it is always
				// present anyway, mapped to the Text guid.
				if (languageExt.ToLowerInvariant() != "config")
					isRegistered = false;

				result = TextLanguageServiceGuid;
			}

			return result;
		}

		/// <summary>
		/// Gets language service CLSID by language editor
		/// If corresponding language service isn't registered in VS then defaults to 
		/// 'Text' language service CLSID
		/// </summary>
		/// <param name="editor">
		/// VsEditorAdapter only
		/// </param>
		/// <returns></returns>
		public static Guid GetLanguageServiceGuidByEditor(VsEditorAdapter editor)
		{
			Guid langSrvId = TextLanguageServiceGuid;
			if (editor != null && editor.DocData != null)
			{
				// The returned HRESULT is not checked. The Text default remains only when the
				// editor or its DocData is null.
				editor.DocData.GetLanguageServiceID(out langSrvId);
			}
			return langSrvId;
		}

		/// <summary>
		/// Gets language extensions using user friendly language name, i.e 'HTML'
		/// </summary>
		/// <param name="languageName"></param>
		/// <returns></returns>
		public static string GetLanguageServiceExtension(string languageName)
		{
			// Keys are display names such as "C#". The match is case-sensitive, and an unknown
			// name yields an empty string.
			if (GetLanguageServiceExtensions().ContainsKey(languageName))
			{
				return GetLanguageServiceExtensions()[languageName];
			}

			return String.Empty;
		}

		/// <summary>
		/// Gets user friendly name by language CLSID, i.e 'HTML'
		/// </summary>
		/// <param name="langGuid"></param>
		/// <returns></returns>
		public static string GetLanguageServiceName(Guid langGuid)
		{
            // When langGuid equals the service for "json", the entry whose extension is "xml" also
            // matches. Several names can share one guid, and the first enumerated wins.
            bool jsOrTs = langGuid == GetLanguageServiceGuidByExtension("json");
			foreach (var item in GetLanguageServiceExtensions())
			{
				if (GetLanguageServiceGuidByExtension(item.Value) == langGuid || (jsOrTs && item.Value == "xml"))
				{
					return item.Key;
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// Gets language CLSID by doc frame
		/// </summary>
		/// <param name="docFrame"></param>
		/// <returns></returns>
		public static Guid GetLanguageServiceGuidByFrame(IVsWindowFrame docFrame)
		{
			// Returns Guid.Empty, not the Text guid, when the frame exposes no text buffer.
			Guid langSrvId = Guid.Empty;

			IVsTextLines lines = VsDocumentUtils.GetTextLines(docFrame);
			if (lines != null)
			{
				lines.GetLanguageServiceID(out langSrvId);
			}
			return langSrvId;
		}

		#endregion

		#region Private methods

		#region FillKnownLanguages
		private static void FillKnownLanguages(ExtensionInfo exInfo, params string[] value)
		{
			FillKnownLanguages(exInfo, false, value);
		}

		/// <summary>
		/// Reads supportedExtensions directly, so it may run only inside Initialize. With
		/// isExtensionChecked false, an extension is added only if it is in the registered map. Add
		/// throws ArgumentException on a duplicate, so each extension may appear in at most one
		/// call.
		/// </summary>
		private static void FillKnownLanguages(ExtensionInfo exInfo, bool isExtensionChecked, params string[] value)
		{
			foreach (string language in value)
			{
				if (isExtensionChecked || registeredLanguageServiceExtensions.ContainsKey(language))
				{
					supportedExtensions.Add(language, exInfo);
				}
			}
		}

		private static void FillDefaultEditorFactoryKnownLanguages()
		{
			// Added whether or not a language service is registered for them.
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditor, true, "snippet", "sourceinfo", "sqlcfg", "txt", "user", "viz", "xoml", "xsl", "xmla", "xlf", "xmlcfg", "xc");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "config", "xml", "for");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "licenses", "scc", "cpp", "shproj", "fuse", "resheader", "wsdl", "less", "licx", "resx", "rules", "sass", "sbr", "sqm");
			FillKnownLanguages(ExtensionInfo.Clonable | ExtensionInfo.SetXmlLanguage, "json");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "cs");
			// From version 11 on, these also get the Clonable flag.
			FillKnownLanguages((VsUtils.GetVSVersion() > 10) ? ExtensionInfo.OpenViaDefaultEditorClonable : ExtensionInfo.OpenViaDefaultEditor, "csproj", "csx", "libcs", "suo", "sln", "xaml", "resharper", "vb");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "aspx");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "css");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "html");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "js");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditorClonable, "cshtml", "ascx", "vbhtml");
			// On version 10 or lower these are entered with None. They still count as supported,
			// but every flag check on them returns false.
			FillKnownLanguages((VsUtils.GetVSVersion() > 10) ? ExtensionInfo.OpenViaDefaultEditorClonable : ExtensionInfo.None, "master", "webinfo", "addin", "xslt");
			ExtensionInfo defaultEditorExtInfo = ExtensionInfo.OpenViaDefaultEditor;
			if (VsUtils.GetVSVersion() > 10)
				defaultEditorExtInfo |= ExtensionInfo.Clonable;
			// SetJSLanguage applies to "ts" only when the version is exactly 15.
			if (VsUtils.GetVSVersion() == 15)
				defaultEditorExtInfo |= ExtensionInfo.SetJSLanguage;
			FillKnownLanguages(defaultEditorExtInfo, "ts");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditor, "cfg", "crd", "csscfg", "csw",
				"cxx", "c", "designer", "dtd", "encodingcfg", "eventhandlers", "hpp", "hxx", "h",
				"jslintrules", "vbs", "sql", "esproj", "configure");
			// Entered with None so that "E-book" can appear among the user language names when
			// "ept" is registered.
			FillKnownLanguages(ExtensionInfo.None, "ept");
			// Added unconditionally. Image and font files carry only the flag to close silently on
			// failure.
			FillKnownLanguages(ExtensionInfo.CloseSilentlyOnFailure, true,
				"cd", "eot", "gif", "ico", "jpg", "jpeg", "svg", "png", "ttf");
			FillKnownLanguages(ExtensionInfo.OpenViaDefaultEditor | ExtensionInfo.SetJSLanguage, "jsproj");
		}

		#endregion

		/// <summary>
		/// Gets editor factories registered for language extensions from VS configuration registry
		/// and keeps the one with the highest priority for each extension
		/// </summary>
		private static void FillEditorFactoryMap()
		{
            // Each package subkey may hold an EditorFactory key whose value names are extensions
            // and whose values are priorities.
            using (RegistryKey packageMapKey = VsUtils.OpenConfigurationRegistryKey("Packages"))
            {
                if (packageMapKey != null)
                {
                    foreach (string packageGuidStr in packageMapKey.GetSubKeyNames())
                    {
                        // A subkey name that is not a guid, or a priority that is not a DWORD,
                        // throws. The rest of that package is then skipped, while entries it
                        // already stored remain.
                        try
                        {
                            using (var subKey = packageMapKey.OpenSubKey(packageGuidStr + @"\EditorFactory"))
                            {
                                if (subKey == null)
                                    continue;

                                Guid packageGuid = new Guid(packageGuidStr);
                                bool suppotedFactoryFound = false;

                                foreach (string valueName in subKey.GetValueNames())
                                {
                                    if (!string.IsNullOrEmpty(valueName))
                                    {
                                        string normalizedKey = "." + valueName.ToLowerInvariant();

                                        if (!suppotedFactoryFound)
                                        {
                                            // Runs during Initialize, so supportedExtensions must
                                            // already be filled. Its entries carry no leading
                                            // period, so the value name is checked without one.
                                            suppotedFactoryFound = IsDefaultEditorSupported(valueName.ToLowerInvariant());
                                        }

                                        var editorFactoryInfo = new EditorInfo();
                                        editorFactoryInfo.SetLanguageGuid(packageGuid);
                                        editorFactoryInfo.SetViewGuid(VSConstants.LOGVIEWID_Primary);
                                        // The unboxing cast needs a REG_DWORD value; anything else
                                        // throws InvalidCastException.
                                        editorFactoryInfo.SetPriority((int)subKey.GetValue(valueName));

                                        // If the package registers the text view, it is preferred
                                        // over the code view. With neither, the primary view is
                                        // kept.
                                        using (var editorViewsSubKey = packageMapKey.OpenSubKey(packageGuidStr + @"\EditorViews"))
                                        {
                                            if (editorViewsSubKey != null)
                                            {
                                                // An empty value name becomes Guid.Empty. A name
                                                // that is not a guid throws and skips the package.
                                                var viewGuids = Array.ConvertAll(editorViewsSubKey.GetValueNames(), k => string.IsNullOrEmpty(k) ? Guid.Empty : new Guid(k));
                                                if (Array.IndexOf(viewGuids, VSConstants.LOGVIEWID_TextView) >= 0)
                                                {
                                                    editorFactoryInfo.SetViewGuid(VSConstants.LOGVIEWID_TextView);
                                                }
                                                else if (Array.IndexOf(viewGuids, VSConstants.LOGVIEWID_Code) >= 0)
                                                {
                                                    editorFactoryInfo.SetViewGuid(VSConstants.LOGVIEWID_Code);
                                                }
                                            }
                                        }
                                        EditorInfo prevInfo;
                                        // The higher priority wins. On a tie, the package
                                        // enumerated first keeps the extension.
                                        if (!editorFactoryMap.TryGetValue(normalizedKey, out prevInfo) ||
                                            editorFactoryInfo.GetPriority() > prevInfo.GetPriority())
                                        {
                                            editorFactoryMap[normalizedKey] = editorFactoryInfo;
                                        }
                                    }
                                }
                                if (suppotedFactoryFound)
                                {
                                    supportedEditorFactoryGuids.Add(packageGuid);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets language extensions and language service guids registered in VS configuration registry.
        /// Extensions listed for XML editors are mapped to the XML language service.
        /// Returns true if at least one language extension was registered.
        /// </summary>
        private static bool EnsureLanguageServicesRegistered()
		{
            bool registered = false;

            // Each subkey is an extension, and its default value holds the language service guid.
            using (RegistryKey languageServicesMapKey = VsUtils.OpenConfigurationRegistryKey(@"Languages\File Extensions"))
            {
                if (languageServicesMapKey != null)
                {
                    foreach (string exe in languageServicesMapKey.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey extKey = languageServicesMapKey.OpenSubKey(exe))
                            {
                                Guid languageServiceGuid;
                                // A default value that is missing or not a guid skips that
                                // extension. Only a parsed guid makes the method return true.
                                if (Guid.TryParse(extKey.GetValue(string.Empty) as string, out languageServiceGuid))
                                {
                                    registeredLanguageServiceExtensions[exe.ToLowerInvariant()] = languageServiceGuid;
                                    registered = true;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            Guid xmlLanguageGuid;
            // Runs only when a plain "xml" key exists.
            if (registeredLanguageServiceExtensions.TryGetValue("xml", out xmlLanguageGuid))
            {
                using (RegistryKey servicesRegKey = VsUtils.OpenConfigurationRegistryKey(@"Services"))
                {
                    if (servicesRegKey != null)
                    {
                        foreach (string name in servicesRegKey.GetSubKeyNames())
                        {
                            using (RegistryKey subkey = servicesRegKey.OpenSubKey(name, false))
                            {
                                string languageServices = subkey.GetValue("SupportedLanguageServices") as string;
                                if (languageServices != null)
                                {
                                    foreach (string instext in languageServices.Split(';'))
                                    {
                                        // Entries are trimmed, lower-cased and stripped of a leading ".".
                                        // Extensions already registered keep their own language
                                        // service.
                                        string normalizedExt = instext.Trim().TrimStart('.').ToLowerInvariant();
                                        if (normalizedExt.Length != 0 && normalizedExt != "config" && !registeredLanguageServiceExtensions.ContainsKey(normalizedExt))
                                        {
                                            registeredLanguageServiceExtensions[normalizedExt] = xmlLanguageGuid;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Guarantees "config" always resolves, to the Text guid unless the registry gave it
            // another.
            if (!registeredLanguageServiceExtensions.ContainsKey("config"))
            {
                registeredLanguageServiceExtensions["config"] = TextLanguageServiceGuid;
            }

			return registered;
		}
		#endregion

		#region Fields
        static readonly Dictionary<string, ExtensionInfo> supportedExtensions = new Dictionary<string, ExtensionInfo>();
        static readonly Dictionary<string, string> languageServiceExtensions = new Dictionary<string, string>();

        /// <summary>
        /// Keys are the lower-cased registry extension names, the undotted entries from Services, and
        /// "config".
        /// </summary>
        static readonly Dictionary<string, Guid> registeredLanguageServiceExtensions = new Dictionary<string, Guid>();
        /// <summary>
        /// Keys are "." plus the lower-cased extension; each value is the highest-priority factory
        /// for it.
        /// </summary>
        static readonly Dictionary<string, EditorInfo> editorFactoryMap = new Dictionary<string, EditorInfo>();

        static readonly HashSet<Guid> supportedDefaultViewLanguageGuids = new HashSet<Guid>();
        static readonly HashSet<Guid> supportedCloneableLanguageGuids = new HashSet<Guid>();

        static readonly HashSet<Guid> supportedEditorFactoryGuids = new HashSet<Guid>();
		#endregion

		#region Static methods and properties

		static bool IsCloneableLanguage(Guid g)
		{
			return GetSupportedCloneableLanguageGuids().Contains(g);
		}

        static bool IsDefaultViewLanguage(Guid g)
        {
            return GetSupportedDefaultViewLanguageGuids().Contains(g);
        }

        /// <summary>
        /// A frame is usable if it exposes either a code window or a text view.
        /// </summary>
        static bool IsEditDocumentFactoryCreationAvailable(IVsWindowFrame docFrame)
        {
            return VsDocumentUtils.GetCodeWindow(docFrame) != null || VsDocumentUtils.GetTextView(docFrame) != null;
        }

        /// <summary>
        /// Sets supported Language extensions and supported Language guids.
        /// Revealed language extenisions are registred within VS language services and
        /// supported so we define whether each of them is marked as default or clonable editor supported.
        /// Both language groups are defined by extensions marks 
        /// OpenViaDefaultEditor/Clonable/OpenViaXmlEditor, defined by a supported extension
        /// </summary>
        static void Initialize()
        {
            if (_initialized) return;

            // Set before any work, so the getters called by the fill steps return at once instead
            // of recursing. An exception thrown below is not retried.
            _initialized = true;

            // With nothing registered, only "csproj" is exposed and every supported set stays
            // empty, so all Is and Should checks return false.
            if (!EnsureLanguageServicesRegistered())
            {
                _supportedUserLanguageNames = new string[] { "csproj" };
                languageServiceExtensions["csproj"] = "config";
                return;
            }

            // Must run before FillEditorFactoryMap, which consults supportedExtensions.
            FillDefaultEditorFactoryKnownLanguages();
            FillEditorFactoryMap();

            foreach (KeyValuePair<string, ExtensionInfo> supExtensionInfo in supportedExtensions)
            {
                string key = supExtensionInfo.Key;
                ExtensionInfo value = supExtensionInfo.Value;
                bool isRegistered;
                // "config" is always registered with the Text guid, so if it is supported, the
                // Text language service becomes both cloneable and default-view.
                Guid langGuid = GetLanguageServiceGuidByExtension(key, out isRegistered);
                if (isRegistered)
                {
                    if ((value & ExtensionInfo.Clonable) != 0)
                    {
                        supportedCloneableLanguageGuids.Add(langGuid);
                    }

                    // The OpenViaDefaultEditor bit also feeds the default-view set checked by
                    // IsDefaultEditorSupported.
                    if ((value & ExtensionInfo.OpenViaDefaultEditor) != 0)
                    {
                        supportedDefaultViewLanguageGuids.Add(langGuid);
                    }
                }
            }

            // Runs after the guid sets are built, so XML-editor fallbacks never add language
            // guids.
            foreach (string ext in _supportedKnownLanguages)
            {
                if (!supportedExtensions.ContainsKey(ext))  // open not capable extensions as XML in XML editor
                {
                    supportedExtensions[ext] = ExtensionInfo.OpenViaXmlEditor;
                }
            }

            // visible supported known VS languages in user friendly name :: extension
            foreach (KeyValuePair<string, string> supExtEntry in _supportedUserLanguages)
            {
                // A display name is offered only if its extension ended up supported.
                if (supportedExtensions.ContainsKey(supExtEntry.Value))
                {
                    languageServiceExtensions.Add(supExtEntry.Key, supExtEntry.Value);
                }
            }

            // _supportedUserLanguageNames setting
            _supportedUserLanguageNames = new string[languageServiceExtensions.Count];
            // Every entry passes the check below because it was added under the same condition, so
            // all slots fill. A diverging check would leave trailing nulls.
            int i = 0;
            foreach (var langServEntry in languageServiceExtensions)
            {
                if (supportedExtensions.ContainsKey(langServEntry.Value))
                {
                    _supportedUserLanguageNames[i++] = langServEntry.Key;
                }
            }
        }
        #endregion
        #region Language Services constants
        /// <summary>
        /// Supported language names
        /// </summary>
        static readonly Dictionary<string, string> _supportedUserLanguages = new Dictionary<string, string>
	    {
		    { "CSHTML", "cshtml" },
		    { "C#", "cs" },
		    { "C++", "cpp" },
		    { "SQL", "sql" },
		    { "CSS", "css" },
		    { "JavaScript", "js" },
		    { "HTML", "html" },
            { "E-book", "ept" },
            { "csproj", "config" },
		    { "Visual Basic", "vb" },
		    { "XML", "xml" },
		    { "TypeScript", "ts" },
		    { "XSLT", "xslt" },
	    };

        #region static data definition

        /// <summary>
        /// Per-extension editor factory choice: the package guid, the logical view and the
        /// registered priority.
        /// </summary>
        sealed class EditorInfo
        {
            Guid _languageGuid;
            Guid _viewGuid;
            int _priority;

            public Guid GetLanguageGuid()
            {
                return _languageGuid;
            }

            public void SetLanguageGuid(Guid value)
            {
                _languageGuid = value;
            }

            public Guid GetViewGuid()
            {
                return _viewGuid;
            }

            public void SetViewGuid(Guid value)
            {
                _viewGuid = value;
            }

            /// <summary>
            /// Registered priority of the editor factory to open a language file with.
            /// The editor with the higher priority is used.
            /// </summary>
            public int GetPriority()
            {
                return _priority;
            }

            public void SetPriority(int value)
            {
                _priority = value;
            }
        }
        #endregion
        #endregion
    }
}
