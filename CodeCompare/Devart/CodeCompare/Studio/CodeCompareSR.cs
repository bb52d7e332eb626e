/*
 * Exposes a fixed set of localized UI strings as static read-only properties, each backed by one
 * lookup in a ResourceManager that is created on first use. Every getter first goes through the
 * ResourceManager property. On the first call, that property builds the manager from a base name
 * returned by StringLookup.Get and the assembly containing CodeCompareSR; after that it returns
 * the stored instance. The getter then asks the manager for one entry, whose key comes from
 * StringLookup.Get with a fixed integer, except for MsgNoFileTypeSuffix, which passes a literal
 * name. All lookups share the static resourceCulture, so setting Culture changes the language of
 * every later read, while leaving it null defers to the calling thread's CurrentUICulture.
 */
namespace Devart.CodeCompare.Studio
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CodeCompareSR
    {
        /// <summary>
        /// Holds the manager built on the first read of ResourceManager. It stays null until then
        /// and is never reset, so every later lookup reuses the same instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Culture passed to every GetString call in this class. Null, its default, makes
        /// ResourceManager use the calling thread's CurrentUICulture at the moment of each lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor does nothing, and no member needs an instance, since all state and
        /// properties are static. The attribute only silences an analyzer warning about the
        /// constructor being uncalled.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CodeCompareSR()
        {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            // The first access of any string property arrives here and creates the manager; later
            // accesses just return the stored field.
            get
            {
                // The check and the assignment below are not locked. Two threads making their
                // first access at the same moment may each build a manager; the later write
                // replaces the earlier one, and each thread returns whichever instance is in the
                // field when it reaches the return.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name comes from StringLookup.Get rather than a literal. Together
                    // with this class's assembly, it tells ResourceManager where to find the
                    // neutral resources and the satellite assemblies. A base name that matches no
                    // embedded resource does not fail here; it fails at the first GetString, with
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringLookup.Get(-326498234), typeof(CodeCompareSR).Assembly);
                    // Assigning through a local means the field receives a fully constructed
                    // manager in a single write.
                    resourceMan = temp;
                }
                // On the first pass the field was set just above, so this getter never returns
                // null.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            // Reads the override without side effects; null means no override is in place.
            get
            {
                return resourceCulture;
            }
            // Because the field is static, a new value changes every later lookup by every
            // property of the class, on all threads. Strings already returned are unaffected.
            set
            {
                // Example: after Culture is set to a de-DE CultureInfo, a getter looks in de-DE,
                // then falls back to de, then to the neutral resources if the entry is still
                // missing. Assigning null restores use of CurrentUICulture.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Returns the entry keyed by StringLookup.Get(-326498204) in the effective culture. The
        /// first read of any property, this one included, also triggers creation of the manager.
        /// </summary>
        internal static string AcceptBaseCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498204), resourceCulture);
            }
        }
        
        /// <summary>
        /// Looked up separately from AcceptBaseCmdText, so one of the pair can resolve while the
        /// other comes back null if only one entry exists in the resources.
        /// </summary>
        internal static string AcceptBaseCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496372), resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is obtained from StringLookup.Get, not from the property name, so renaming this
        /// property leaves the resource entry it reads unchanged.
        /// </summary>
        internal static string AcceptMineCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496329), resourceCulture);
            }
        }
        
        /// <summary>
        /// GetString returns null instead of throwing when the key is absent from the chosen
        /// culture and all of its fallbacks, so a missing entry reaches the caller as null.
        /// </summary>
        internal static string AcceptMineCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496289), resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing is cached per property; each read repeats the resource lookup, so a Culture
        /// change between two reads can yield two different strings.
        /// </summary>
        internal static string AcceptResultCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496262), resourceCulture);
            }
        }
        
        /// <summary>
        /// Reads resourceCulture at call time. When it is null, the thread's CurrentUICulture
        /// decides the language, so this getter can return different text on threads with different
        /// UI cultures.
        /// </summary>
        internal static string AcceptResultCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496284), resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup pattern as the other Accept properties; only the integer passed to
        /// StringLookup.Get differs.
        /// </summary>
        internal static string AcceptTheirsCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496511), resourceCulture);
            }
        }
        
        /// <summary>
        /// If the resources named by the base name cannot be located at all, ResourceManager throws
        /// MissingManifestResourceException from this getter rather than returning null.
        /// </summary>
        internal static string AcceptTheirsCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496469), resourceCulture);
            }
        }
        
        /// <summary>
        /// There is no setter, so the text can be changed only by editing the resource entry behind
        /// the key, not from code.
        /// </summary>
        internal static string ActivateFirstCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496440), resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired by name with ActivateFirstCmdText, but the two are independent lookups with
        /// different keys.
        /// </summary>
        internal static string ActivateFirstCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496397), resourceCulture);
            }
        }
        
        /// <summary>
        /// Differs from ActivateFirstCmdText only in its key. The Path variants have their own
        /// entries and are not derived from the non-Path ones.
        /// </summary>
        internal static string ActivateFirstPathCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496623), resourceCulture);
            }
        }
        
        /// <summary>
        /// Apart from the one-time manager creation, the getters have no side effects, so reading
        /// this property repeatedly only repeats the lookup.
        /// </summary>
        internal static string ActivateFirstPathCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496592), resourceCulture);
            }
        }
        
        /// <summary>
        /// ActivateSecond follows the same Text and ToolTip pairing as ActivateFirst. The entry
        /// comes back in resourceCulture or, when that is null, in the thread's UI culture.
        /// </summary>
        internal static string ActivateSecondCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496558), resourceCulture);
            }
        }
        
        /// <summary>
        /// The tooltip is fetched with the same resourceCulture as ActivateSecondCmdText, so both
        /// switch language together when Culture is set.
        /// </summary>
        internal static string ActivateSecondCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496514), resourceCulture);
            }
        }
        
        /// <summary>
        /// As with ActivateFirstPathCmdText, the Path entry is a separate key. A missing
        /// translation of it falls back to the neutral entry for the same key, not to the non-Path
        /// text.
        /// </summary>
        internal static string ActivateSecondPathCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496739), resourceCulture);
            }
        }
        
        internal static string ActivateSecondPathCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496707), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Third variants complete the Activate set, and each of their Text and ToolTip keys is
        /// fetched on its own.
        /// </summary>
        internal static string ActivateThirdCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496688), resourceCulture);
            }
        }
        
        internal static string ActivateThirdCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496645), resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are plain integers handed to StringLookup.Get, and no arithmetic links neighbouring
        /// properties, so reordering or inserting properties never shifts another property's key.
        /// </summary>
        internal static string ActivateThirdPathCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496871), resourceCulture);
            }
        }
        
        internal static string ActivateThirdPathCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496840), resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text verbatim. ResourceManager does no formatting, so any placeholder
        /// handling is left to the caller.
        /// </summary>
        internal static string CenterRightViewModeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496806), resourceCulture);
            }
        }
        
        /// <summary>
        /// The CenterRightViewMode tooltip, independent of the other view mode entries later in the
        /// class.
        /// </summary>
        internal static string CenterRightViewModeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496773), resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike the Cmd pairs, a _DisplayName entry has no ToolTip partner in this class; it is a
        /// single lookup.
        /// </summary>
        internal static string ChangesBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496993), resourceCulture);
            }
        }
        
        /// <summary>
        /// Begins the language choice entries. Most Choose...CmdText properties are paired with a
        /// Choose...CmdToolTip property declared right after them.
        /// </summary>
        internal static string ChooseCppCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496964), resourceCulture);
            }
        }
        
        internal static string ChooseCppCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496989), resourceCulture);
            }
        }
        
        /// <summary>
        /// The C# pair breaks the naming pattern: this tooltip is ChooseCSharpCmdToolTip while its
        /// text is ChooseCSharpLanguageCmdText, so no property named ChooseCSharpCmdText exists.
        /// </summary>
        internal static string ChooseCSharpCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496947), resourceCulture);
            }
        }
        
        /// <summary>
        /// Declared after its tooltip, unlike the other pairs; declaration order has no effect on
        /// the lookups.
        /// </summary>
        internal static string ChooseCSharpLanguageCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496918), resourceCulture);
            }
        }
        
        /// <summary>
        /// Passing resourceCulture explicitly, rather than calling the one-argument GetString, is
        /// what lets the Culture override reach this lookup and every other one.
        /// </summary>
        internal static string ChooseCSSCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497140), resourceCulture);
            }
        }
        
        internal static string ChooseCSSCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497101), resourceCulture);
            }
        }
        
        /// <summary>
        /// Example: with Culture null and the thread's UI culture set to fr-FR, this getter tries
        /// the fr-FR satellite, then fr, then the neutral resources, and returns the first entry
        /// found for its key.
        /// </summary>
        internal static string ChooseHTMLCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497059), resourceCulture);
            }
        }
        
        internal static string ChooseHTMLCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497083), resourceCulture);
            }
        }
        
        /// <summary>
        /// Each call goes through the static ResourceManager property, so this getter works without
        /// any explicit initialization step.
        /// </summary>
        internal static string ChooseJavaCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497056), resourceCulture);
            }
        }
        
        internal static string ChooseJavaCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497272), resourceCulture);
            }
        }
        
        /// <summary>
        /// JavaScript and Java have separate keys; their similar names share nothing at lookup
        /// time.
        /// </summary>
        internal static string ChooseJavaScriptCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497229), resourceCulture);
            }
        }
        
        internal static string ChooseJavaScriptCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497199), resourceCulture);
            }
        }
        
        /// <summary>
        /// ChooseLanguageCmdText stands apart from the per-language entries, and its key is
        /// unrelated to theirs.
        /// </summary>
        internal static string ChooseLanguageCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497166), resourceCulture);
            }
        }
        
        internal static string ChooseLanguageCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499426), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Pascal pair makes two lookups against the same manager and culture, differing only
        /// in key.
        /// </summary>
        internal static string ChoosePascalCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499395), resourceCulture);
            }
        }
        
        internal static string ChoosePascalCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499417), resourceCulture);
            }
        }
        
        internal static string ChoosePHPCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499388), resourceCulture);
            }
        }
        
        internal static string ChoosePHPCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499349), resourceCulture);
            }
        }
        
        /// <summary>
        /// A null result here means the entry exists in no culture of the fallback chain. A
        /// consumer that puts the value into UI text receives null, not an empty string.
        /// </summary>
        internal static string ChooseSQLCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499563), resourceCulture);
            }
        }
        
        internal static string ChooseSQLCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499524), resourceCulture);
            }
        }
        
        /// <summary>
        /// ChooseTextCmdText is read the same way as the language entries; nothing in this class
        /// marks it as a default.
        /// </summary>
        internal static string ChooseTextCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499546), resourceCulture);
            }
        }
        
        internal static string ChooseTextCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499506), resourceCulture);
            }
        }
        
        /// <summary>
        /// The tooltip at ChooseVisualBasicCmdToolTip is looked up with its own key, so one of the
        /// two can be translated without the other.
        /// </summary>
        internal static string ChooseVisualBasicCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499479), resourceCulture);
            }
        }
        
        internal static string ChooseVisualBasicCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499704), resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the Choose pairs. The pattern, Text then ToolTip, each returning GetString with
        /// resourceCulture, repeats unchanged.
        /// </summary>
        internal static string ChooseXMLCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499670), resourceCulture);
            }
        }
        
        internal static string ChooseXMLCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499631), resourceCulture);
            }
        }
        
        /// <summary>
        /// Its tooltip is named CloseCurrentTabToolTip, without Cmd, so the partner's name cannot
        /// be formed by swapping Text for ToolTip in this name.
        /// </summary>
        internal static string CloseCurrentTabCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499589), resourceCulture);
            }
        }
        
        internal static string CloseCurrentTabToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499816), resourceCulture);
            }
        }
        
        /// <summary>
        /// CollapseAll and the later ExpandAll are independent pairs; nothing in the code ties
        /// their texts to each other.
        /// </summary>
        internal static string CollapseAllCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499835), resourceCulture);
            }
        }
        
        internal static string CollapseAllCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499794), resourceCulture);
            }
        }
        
        /// <summary>
        /// A single entry with no Cmd suffix, like the other Options properties, and read again on
        /// every access.
        /// </summary>
        internal static string ColorsOptions
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499766), resourceCulture);
            }
        }
        
        /// <summary>
        /// A display name entry, looked up like every other property, in whatever culture
        /// resourceCulture holds at the moment of the call.
        /// </summary>
        internal static string CompareBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499714), resourceCulture);
            }
        }
        
        /// <summary>
        /// A single string with no partner. Like every property here, it returns null for a missing
        /// key and throws only when the resources as a whole are missing.
        /// </summary>
        internal static string ContextFolderCompare
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499941), resourceCulture);
            }
        }
        
        /// <summary>
        /// The left and right Copy pairs come in Text and ToolTip form, and the left and right
        /// entries differ only in key.
        /// </summary>
        internal static string CopyAllToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499962), resourceCulture);
            }
        }
        
        internal static string CopyAllToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499935), resourceCulture);
            }
        }
        
        internal static string CopyAllToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499889), resourceCulture);
            }
        }
        
        internal static string CopyAllToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499861), resourceCulture);
            }
        }
        
        /// <summary>
        /// CopyPath entries are unrelated to CopyToFolder despite the shared prefix; each resolves
        /// its own key.
        /// </summary>
        internal static string CopyPathCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500086), resourceCulture);
            }
        }
        
        internal static string CopyPathCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500048), resourceCulture);
            }
        }
        
        internal static string CopyToFolderCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500007), resourceCulture);
            }
        }
        
        internal static string CopyToFolderCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500029), resourceCulture);
            }
        }
        
        /// <summary>
        /// CopyToLeft differs from CopyAllToLeft; each keeps its own entry, so changing one text
        /// leaves the other unchanged.
        /// </summary>
        internal static string CopyToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500000), resourceCulture);
            }
        }
        
        internal static string CopyToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500216), resourceCulture);
            }
        }
        
        internal static string CopyToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500173), resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns whatever the manager resolved for the CopyToRight tooltip key; read-only like
        /// every property.
        /// </summary>
        internal static string CopyToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500132), resourceCulture);
            }
        }
        
        /// <summary>
        /// Both CreateFolder getters share the manager created on first use, so after the first
        /// read no further construction happens.
        /// </summary>
        internal static string CreateFolderCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500104), resourceCulture);
            }
        }
        
        internal static string CreateFolderCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500126), resourceCulture);
            }
        }
        
        internal static string CreateFromExistingCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500337), resourceCulture);
            }
        }
        
        internal static string CreateFromExistingCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500305), resourceCulture);
            }
        }
        
        /// <summary>
        /// With a null Culture the language follows the calling thread, so reading this from a
        /// thread with a different UI culture can give a different result than the UI thread gets.
        /// </summary>
        internal static string CycleInputFocusByTabCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500286), resourceCulture);
            }
        }
        
        internal static string CycleInputFocusByTabCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326500252), resourceCulture);
            }
        }
        
        /// <summary>
        /// DeleteCmdText and DeleteCmdToolTip are fetched with resourceCulture just like the
        /// longer-named commands; short names get no special handling.
        /// </summary>
        internal static string DeleteCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498375), resourceCulture);
            }
        }
        
        internal static string DeleteCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498387), resourceCulture);
            }
        }
        
        /// <summary>
        /// A standalone message entry. A missing translation falls back through parent cultures to
        /// the neutral resource before null is returned.
        /// </summary>
        internal static string EmptyStructureNavigatorToolWindow
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498348), resourceCulture);
            }
        }
        
        internal static string ExpandAllCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498324), resourceCulture);
            }
        }
        
        /// <summary>
        /// The ExpandAll tooltip, read again on each access in the culture in effect at that time.
        /// </summary>
        internal static string ExpandAllCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498541), resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns whatever text is stored; any syntax the value must follow is not checked here.
        /// </summary>
        internal static string FileCompareFileFilter
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498499), resourceCulture);
            }
        }
        
        /// <summary>
        /// Moniker entries are looked up like display text, so a Culture change alters them too.
        /// </summary>
        internal static string FileCompareMoniker
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498471), resourceCulture);
            }
        }
        
        internal static string FileOptions
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498494), resourceCulture);
            }
        }
        
        /// <summary>
        /// Shares part of its name with FileCompareFileFilter, but the two use different keys and
        /// this class does not keep them in step.
        /// </summary>
        internal static string FolderCompareFileFilter
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498444), resourceCulture);
            }
        }
        
        internal static string FolderCompareMoniker
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498670), resourceCulture);
            }
        }
        
        /// <summary>
        /// FolderComparison, FolderFilter and FolderMisc are separate single entries; the code does
        /// not rely on their keys being grouped in any way.
        /// </summary>
        internal static string FolderComparison
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497673), resourceCulture);
            }
        }
        
        internal static string FolderFilter
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497724), resourceCulture);
            }
        }
        
        internal static string FolderMisc
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326497890), resourceCulture);
            }
        }
        
        /// <summary>
        /// FolderOptions is resolved in the same manner as Options and FileOptions, each reading
        /// its own entry.
        /// </summary>
        internal static string FolderOptions
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498627), resourceCulture);
            }
        }
        
        /// <summary>
        /// GoPro pair. Like every getter, it returns null when its key is missing, and callers
        /// receive that null as is.
        /// </summary>
        internal static string GoProCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498655), resourceCulture);
            }
        }
        
        internal static string GoProCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498604), resourceCulture);
            }
        }
        
        /// <summary>
        /// HideIdenticalFiles and the later HideIdenticalFolders are two distinct pairs with
        /// distinct keys.
        /// </summary>
        internal static string HideIdenticalFilesCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498566), resourceCulture);
            }
        }
        
        internal static string HideIdenticalFilesCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498790), resourceCulture);
            }
        }
        
        internal static string HideIdenticalFoldersCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498755), resourceCulture);
            }
        }
        
        internal static string HideIdenticalFoldersCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498721), resourceCulture);
            }
        }
        
        /// <summary>
        /// Every property returns the string from GetString; no property in this class returns a
        /// non-text resource.
        /// </summary>
        internal static string HorizontalLayoutCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498700), resourceCulture);
            }
        }
        
        internal static string HorizontalLayoutCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498926), resourceCulture);
            }
        }
        
        internal static string IgnoreCaseCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498893), resourceCulture);
            }
        }
        
        internal static string IgnoreCaseCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498853), resourceCulture);
            }
        }
        
        /// <summary>
        /// IgnoreComments pair. The Ignore entries are all independent, sharing only the manager
        /// and the culture.
        /// </summary>
        internal static string IgnoreCommentsCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498874), resourceCulture);
            }
        }
        
        internal static string IgnoreCommentsCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498846), resourceCulture);
            }
        }
        
        internal static string IgnoreLineBreaksCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499071), resourceCulture);
            }
        }
        
        internal static string IgnoreLineBreaksCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499025), resourceCulture);
            }
        }
        
        /// <summary>
        /// Its tooltip partner is IgnoreWhitespacesToolTip, without Cmd, unlike
        /// IgnoreCaseCmdToolTip and IgnoreCommentsCmdToolTip.
        /// </summary>
        internal static string IgnoreWhitespacesCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499008), resourceCulture);
            }
        }
        
        internal static string IgnoreWhitespacesToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326498961), resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Insert pairs for before and after, left and right; each of their getters
        /// passes its own key.
        /// </summary>
        internal static string InsertAfterToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499186), resourceCulture);
            }
        }
        
        internal static string InsertAfterToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499155), resourceCulture);
            }
        }
        
        internal static string InsertAfterToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499121), resourceCulture);
            }
        }
        
        internal static string InsertAfterToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499089), resourceCulture);
            }
        }
        
        internal static string InsertBeforeToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499326), resourceCulture);
            }
        }
        
        internal static string InsertBeforeToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499294), resourceCulture);
            }
        }
        
        internal static string InsertBeforeToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499259), resourceCulture);
            }
        }
        
        internal static string InsertBeforeToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326499226), resourceCulture);
            }
        }
        
        /// <summary>
        /// InvertSelection pair. The order of the calls carries no meaning; only the integer each
        /// getter passes matters.
        /// </summary>
        internal static string InvertSelectionCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493254), resourceCulture);
            }
        }
        
        internal static string InvertSelectionCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493273), resourceCulture);
            }
        }
        
        /// <summary>
        /// The view mode pairs LeftCenterRight, LeftCenter, LeftRightBottom and LeftRight, plus
        /// CenterRight earlier in the class, each return their own entry.
        /// </summary>
        internal static string LeftCenterRightViewModeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493241), resourceCulture);
            }
        }
        
        internal static string LeftCenterRightViewModeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493412), resourceCulture);
            }
        }
        
        internal static string LeftCenterViewModeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493388), resourceCulture);
            }
        }
        
        internal static string LeftCenterViewModeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493356), resourceCulture);
            }
        }
        
        internal static string LeftRightBottomViewModeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493321), resourceCulture);
            }
        }
        
        internal static string LeftRightBottomViewModeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493556), resourceCulture);
            }
        }
        
        internal static string LeftRightViewModeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493532), resourceCulture);
            }
        }
        
        internal static string LeftRightViewModeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493501), resourceCulture);
            }
        }
        
        /// <summary>
        /// A single display-name entry resolved with resourceCulture.
        /// </summary>
        internal static string MenuLayout_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493467), resourceCulture);
            }
        }
        
        /// <summary>
        /// Message text is returned as stored. If the entry holds composite-format placeholders,
        /// filling them is left to the caller, since GetString substitutes nothing.
        /// </summary>
        internal static string MsgFileAlreadyOpened
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493694), resourceCulture);
            }
        }

        /// <summary>
        /// Unlike the other getters, the key is the literal "MsgNoFileTypeSuffix", so the resource
        /// entry must carry exactly that name, or this property returns null.
        /// </summary>
        internal static string MsgNoFileTypeSuffix
        {
            get
            {
                // Still passes resourceCulture, so the Culture override and the fallback apply
                // here exactly as they do for the StringLookup keys.
                return ResourceManager.GetString("MsgNoFileTypeSuffix", resourceCulture);
            }
        }
        
        /// <summary>
        /// MsgFliesAreTheSame takes its key from StringLookup.Get like the messages above; the
        /// property name, spelling included, plays no part in the lookup.
        /// </summary>
        internal static string MsgFliesAreTheSame
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493651), resourceCulture);
            }
        }
        
        /// <summary>
        /// The NewFileCompare pair and the NewFolderCompare pair below are separate entries; each
        /// getter only queries the shared manager and creates nothing itself.
        /// </summary>
        internal static string NewFileCompareCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493610), resourceCulture);
            }
        }
        
        internal static string NewFileCompareCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493582), resourceCulture);
            }
        }
        
        internal static string NewFolderCompareCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493807), resourceCulture);
            }
        }
        
        internal static string NewFolderCompareCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493761), resourceCulture);
            }
        }
        
        /// <summary>
        /// The NextChange, NextConflict, PreviousChange and PreviousConflict pairs resolve
        /// independently; the code derives no entry from another.
        /// </summary>
        internal static string NextChangeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493744), resourceCulture);
            }
        }
        
        /// <summary>
        /// Its key is separate from NextChangeCmdText's, so a satellite can localize this tooltip
        /// while the text falls back to neutral.
        /// </summary>
        internal static string NextChangeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493704), resourceCulture);
            }
        }
        
        internal static string NextConflictCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493725), resourceCulture);
            }
        }
        
        internal static string NextConflictCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493939), resourceCulture);
            }
        }
        
        /// <summary>
        /// The skin pairs for Office2003, Office2010Black, Office2010Blue, Office2010Silver, Seven
        /// and Vs2008 each have their own Text and ToolTip keys.
        /// </summary>
        internal static string Office2003SkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493910), resourceCulture);
            }
        }
        
        internal static string Office2003SkinCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493866), resourceCulture);
            }
        }
        
        internal static string Office2010BlackSkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493835), resourceCulture);
            }
        }
        
        internal static string Office2010BlackSkinCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494058), resourceCulture);
            }
        }
        
        internal static string Office2010BlueSkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494038), resourceCulture);
            }
        }
        
        internal static string Office2010BlueSkinCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494006), resourceCulture);
            }
        }
        
        internal static string Office2010SilverSkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493971), resourceCulture);
            }
        }
        
        internal static string Office2010SilverSkinCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494193), resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenFirstFile and OpenFirstFolder differ only in key, as do the Second variants and the
        /// Third file pair after them.
        /// </summary>
        internal static string OpenFirstFileCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494172), resourceCulture);
            }
        }
        
        internal static string OpenFirstFileCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494129), resourceCulture);
            }
        }
        
        internal static string OpenFirstFolderCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494099), resourceCulture);
            }
        }
        
        internal static string OpenFirstFolderCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492278), resourceCulture);
            }
        }
        
        /// <summary>
        /// The text is read again on every access, so a Culture change is picked up the next time a
        /// caller asks.
        /// </summary>
        internal static string OpenInExplorerCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492246), resourceCulture);
            }
        }
        
        internal static string OpenInExplorerCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492202), resourceCulture);
            }
        }
        
        internal static string OpenSecondFileCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492171), resourceCulture);
            }
        }
        
        internal static string OpenSecondFileCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492399), resourceCulture);
            }
        }
        
        internal static string OpenSecondFolderCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492368), resourceCulture);
            }
        }
        
        internal static string OpenSecondFolderCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492322), resourceCulture);
            }
        }
        
        internal static string OpenThirdFileCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492289), resourceCulture);
            }
        }
        
        internal static string OpenThirdFileCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492518), resourceCulture);
            }
        }
        
        /// <summary>
        /// Options, FileOptions, FolderOptions, ColorsOptions and TextEditorAdvancedOptions are all
        /// single entries without ToolTip partners.
        /// </summary>
        internal static string Options
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492488), resourceCulture);
            }
        }
        
        internal static string PreviousChangeCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492490), resourceCulture);
            }
        }
        
        internal static string PreviousChangeCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492462), resourceCulture);
            }
        }
        
        internal static string PreviousConflictCmdText
        {
            get
            {
                // The PreviousConflict text; no getter in the class checks for null before
                // returning.
                return ResourceManager.GetString(global::StringLookup.Get(-326492431), resourceCulture);
            }
        }
        
        internal static string PreviousConflictCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492641), resourceCulture);
            }
        }
        
        /// <summary>
        /// Any exception from the underlying ResourceManager, such as one for missing manifest
        /// resources, propagates unhandled out of the getter.
        /// </summary>
        internal static string RefreshSelectedCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492624), resourceCulture);
            }
        }
        
        internal static string RefreshSelectedCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492579), resourceCulture);
            }
        }
        
        internal static string RemoveCurrentBlockCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492547), resourceCulture);
            }
        }
        
        internal static string RemoveCurrentBlockCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492771), resourceCulture);
            }
        }
        
        /// <summary>
        /// The short Rename keys are fetched with the same culture argument as all the rest.
        /// </summary>
        internal static string RenameCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492752), resourceCulture);
            }
        }
        
        internal static string RenameCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492764), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Replace pairs mirror the Copy ones in shape, all-to-left, all-to-right, to-left and
        /// to-right, each with its own Text and ToolTip keys.
        /// </summary>
        internal static string ReplaceAllToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492725), resourceCulture);
            }
        }
        
        internal static string ReplaceAllToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492695), resourceCulture);
            }
        }
        
        internal static string ReplaceAllToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492918), resourceCulture);
            }
        }
        
        internal static string ReplaceAllToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492887), resourceCulture);
            }
        }
        
        internal static string ReplaceToLeftCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492853), resourceCulture);
            }
        }
        
        internal static string ReplaceToLeftCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492810), resourceCulture);
            }
        }
        
        internal static string ReplaceToRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493036), resourceCulture);
            }
        }
        
        internal static string ReplaceToRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493008), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Select pairs for added, all, modified and removed follow. Each getter is one
        /// GetString call with no fallback text of its own.
        /// </summary>
        internal static string SelectAddedCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492961), resourceCulture);
            }
        }
        
        internal static string SelectAddedCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492936), resourceCulture);
            }
        }
        
        internal static string SelectAllCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326492956), resourceCulture);
            }
        }
        
        internal static string SelectAllCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493173), resourceCulture);
            }
        }
        
        internal static string SelectModifiedCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493131), resourceCulture);
            }
        }
        
        internal static string SelectModifiedCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493103), resourceCulture);
            }
        }
        
        internal static string SelectRemovedCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326493072), resourceCulture);
            }
        }
        
        internal static string SelectRemovedCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495333), resourceCulture);
            }
        }
        
        internal static string SevenSkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495303), resourceCulture);
            }
        }
        
        internal static string SevenSkinCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495328), resourceCulture);
            }
        }
        
        /// <summary>
        /// The BDS, Default and VC6 shortcut scheme names are single entries returned as localized
        /// text, so their values vary with Culture.
        /// </summary>
        internal static string ShortcutSchemeBDS
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495286), resourceCulture);
            }
        }
        
        internal static string ShortcutSchemeDefault
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495246), resourceCulture);
            }
        }
        
        /// <summary>
        /// The VC6 scheme name; its key is unrelated to those of ShortcutSchemeBDS and
        /// ShortcutSchemeDefault.
        /// </summary>
        internal static string ShortcutSchemeVC6
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495458), resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the rest, returns null rather than the property name when the entry is missing.
        /// </summary>
        internal static string ShowBaseFileCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495482), resourceCulture);
            }
        }
        
        internal static string ShowBaseFileCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495456), resourceCulture);
            }
        }
        
        /// <summary>
        /// The date, name and size column toggles are three independent pairs, sharing only the
        /// manager and the culture.
        /// </summary>
        internal static string ShowDateColumnCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495411), resourceCulture);
            }
        }
        
        internal static string ShowDateColumnCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495383), resourceCulture);
            }
        }
        
        internal static string ShowNameColumnCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495608), resourceCulture);
            }
        }
        
        internal static string ShowNameColumnCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495564), resourceCulture);
            }
        }
        
        internal static string ShowSizeColumnCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495533), resourceCulture);
            }
        }
        
        internal static string ShowSizeColumnCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495489), resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading either of this pair before any other property would also trigger the one-time
        /// manager creation.
        /// </summary>
        internal static string SimilarLinesDetectionCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495714), resourceCulture);
            }
        }
        
        internal static string SimilarLinesDetectionCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495695), resourceCulture);
            }
        }
        
        internal static string SkinsBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495657), resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved like CollapseAll and ExpandAll, though with unrelated keys.
        /// </summary>
        internal static string SmartCollapseCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495630), resourceCulture);
            }
        }
        
        internal static string SmartCollapseCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495843), resourceCulture);
            }
        }
        
        /// <summary>
        /// SN-prefixed pairs are looked up like the others; the prefix has no effect on how keys
        /// are chosen.
        /// </summary>
        internal static string SNHideIdenticalMembersCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495813), resourceCulture);
            }
        }
        
        internal static string SNHideIdenticalMembersCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495777), resourceCulture);
            }
        }
        
        internal static string SNSortByTypeAndAlphabeticalCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495754), resourceCulture);
            }
        }
        
        internal static string SNSortByTypeAndAlphabeticalCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495985), resourceCulture);
            }
        }
        
        /// <summary>
        /// StartRefresh differs from RefreshSelected only by key; both call GetString with
        /// resourceCulture.
        /// </summary>
        internal static string StartRefreshCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495909), resourceCulture);
            }
        }
        
        internal static string StartRefreshCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495931), resourceCulture);
            }
        }
        
        /// <summary>
        /// StructureComparison pair; the StructureNavigatorCaption entry below is a single lookup
        /// without a partner.
        /// </summary>
        internal static string StructureComparisonCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495902), resourceCulture);
            }
        }
        
        internal static string StructureComparisonCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496125), resourceCulture);
            }
        }
        
        internal static string StructureNavigatorCaption
        {
            get
            {
                // Fetched on each read, so after a Culture change the caption updates only when
                // the caller reads it again.
                return ResourceManager.GetString(global::StringLookup.Get(-326496089), resourceCulture);
            }
        }
        
        /// <summary>
        /// The SubMenu display names for columns, compare text, language and synchronize are each a
        /// single string with no tooltip partner.
        /// </summary>
        internal static string SubMenuColumnsBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496057), resourceCulture);
            }
        }
        
        internal static string SubMenuCompareTextBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496229), resourceCulture);
            }
        }
        
        internal static string SubMenuLanguageBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496205), resourceCulture);
            }
        }
        
        internal static string SubMenuSynchronizeBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496184), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Swap pairs for left-center, left-right and right-center each use separate keys.
        /// </summary>
        internal static string SwapLeftCenterCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326496160), resourceCulture);
            }
        }
        
        internal static string SwapLeftCenterCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494324), resourceCulture);
            }
        }
        
        internal static string SwapLeftRightCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494293), resourceCulture);
            }
        }
        
        internal static string SwapLeftRightCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494250), resourceCulture);
            }
        }
        
        internal static string SwapRightCenterCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494220), resourceCulture);
            }
        }
        
        internal static string SwapRightCenterCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494447), resourceCulture);
            }
        }
        
        /// <summary>
        /// SymbolComparison by lines, by symbols and by words: three pairs whose getters differ
        /// only in key.
        /// </summary>
        internal static string SymbolComparisonByLinesCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494415), resourceCulture);
            }
        }
        
        internal static string SymbolComparisonByLinesCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494378), resourceCulture);
            }
        }
        
        internal static string SymbolComparisonBySymbolsCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494354), resourceCulture);
            }
        }
        
        internal static string SymbolComparisonBySymbolsCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494587), resourceCulture);
            }
        }
        
        internal static string SymbolComparisonByWordsCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494497), resourceCulture);
            }
        }
        
        internal static string SymbolComparisonByWordsCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494476), resourceCulture);
            }
        }
        
        /// <summary>
        /// As everywhere in the class, the culture comes from resourceCulture, falling back to
        /// CurrentUICulture when that is null.
        /// </summary>
        internal static string SynchronizeScrollbarsCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494708), resourceCulture);
            }
        }
        
        internal static string SynchronizeScrollbarsCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494673), resourceCulture);
            }
        }
        
        internal static string TextEditorAdvancedOptions
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494651), resourceCulture);
            }
        }
        
        /// <summary>
        /// The toolbar names for code compare, code merge, folder compare, layout and standard are
        /// single entries with no ToolTip partners.
        /// </summary>
        internal static string ToolbarCodeCompare
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494619), resourceCulture);
            }
        }
        
        internal static string ToolbarCodeMerge
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494834), resourceCulture);
            }
        }
        
        internal static string ToolbarFolderCompare
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494795), resourceCulture);
            }
        }
        
        internal static string ToolbarLayout
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494768), resourceCulture);
            }
        }
        
        internal static string ToolbarStandard
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494780), resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSettings caption and description entries come in two pairs. Each caption and its
        /// description use separate keys and can be translated independently.
        /// </summary>
        internal static string UserSettings_CodeCompareCaption
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494742), resourceCulture);
            }
        }
        
        internal static string UserSettings_CodeCompareDescription
        {
            get
            {
                // The description for the CodeCompare settings, returned verbatim, including any
                // line breaks stored in the resource.
                return ResourceManager.GetString(global::StringLookup.Get(-326494976), resourceCulture);
            }
        }
        
        internal static string UserSettings_CompareCaption
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494886), resourceCulture);
            }
        }
        
        internal static string UserSettings_CompareDescription
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326494852), resourceCulture);
            }
        }
        
        /// <summary>
        /// Among the last entries, read the same way as the first.
        /// </summary>
        internal static string ViewStructureNavigatorCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495086), resourceCulture);
            }
        }
        
        internal static string ViewStructureNavigatorCmdToolTip
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495050), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Vs2008 skin pair closes the class. Like every property, it returns null for a key
        /// absent from all cultures in the fallback chain.
        /// </summary>
        internal static string Vs2008SkinCmdText
        {
            get
            {
                return ResourceManager.GetString(global::StringLookup.Get(-326495027), resourceCulture);
            }
        }
        
        internal static string Vs2008SkinCmdToolTip
        {
            get
            {
                // The final lookup. A property added after this one needs a resource entry for the
                // key it passes, or its getter returns null.
                return ResourceManager.GetString(global::StringLookup.Get(-326494987), resourceCulture);
            }
        }
    }
}
