/*
 * Maps the language service of a file's Visual Studio editor to a code parser type. It compares
 * the editor's language service GUID with the GUIDs registered for a fixed set of extensions.
 * Matches are cached in a static dictionary that every instance shares, under a lock. Editors of
 * other types and GUIDs with no match get the Text parser.
 */
using Devart.FileCompare;
using System;
using System.Collections.Generic;
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Language obtain service
	/// </summary>
	public class VsLanguageObtainService : ILanguageObtainService
	{
		readonly FileCompareControl _control;

		/// <summary>
		/// Language obtain service constructor
		/// </summary>
		public VsLanguageObtainService(IocServiceProvider serviceProvider)
		{
			this._control = ((IocContainer)serviceProvider).Resolve<FileCompareControl>();
		}

		/// <summary>
		/// Keys have no leading period, as GetLanguageServiceGuidByExtension expects; both "xml"
		/// and "json" map to the Xml parser.
		/// </summary>
		static readonly Dictionary<string, CodeParserEnum> _extensionToCodeParser = new Dictionary<string, CodeParserEnum>
		{
			{ "cs", CodeParserEnum.CSharp },
			{ "cpp", CodeParserEnum.CPlusPlus },
			{ "vb", CodeParserEnum.VBasic },
			{ "ts", CodeParserEnum.JavaScript },
			{ "xml", CodeParserEnum.Xml },
			{ "json", CodeParserEnum.Xml },
		};

		/// <summary>
		/// Only GUIDs that matched an extension are stored, so an unmatched GUID is searched again
		/// on every call.
		/// </summary>
		static readonly Dictionary<Guid, CodeParserEnum> _cachedByGuidLanguages = new Dictionary<Guid, CodeParserEnum>();
		static readonly object _cachedByGuidLanguagesLocker = new object();

		/// <summary>
		/// Gets language parser type by processing of the language guid
		/// </summary>
		/// <param name="unit">file compare unit</param>
		/// <returns>Code parser enumeration</returns>
        public CodeParserEnum GetLanguageParserType(FileCompareUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");

			VsEditorAdapter editor = unit.Editor as VsEditorAdapter;
			if (editor != null)
			{
				Guid languageGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(editor);

				lock (_cachedByGuidLanguagesLocker)
				{
					CodeParserEnum codeParser;
					if (_cachedByGuidLanguages.TryGetValue(languageGuid, out codeParser))
					{
						return codeParser;
					}
				}				

				// The search runs outside the lock, so two threads can reach the insert below for
				// the same GUID; the ContainsKey check stops the second Add from throwing, and
				// both return the stored value.
				foreach (KeyValuePair<string, CodeParserEnum> item in _extensionToCodeParser)
				{
					Guid extensionGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(item.Key);
					if (extensionGuid == languageGuid)
					{
						lock (_cachedByGuidLanguagesLocker)
						{
							if (!_cachedByGuidLanguages.ContainsKey(languageGuid))
							{
								CodeParserEnum parser = item.Value;

								// An unregistered extension resolves to the Text service GUID, so
								// a plain-text editor can match it; for example, an unregistered
								// "cs" then gives Text, not CSharp.
								if (extensionGuid == VsLanguageServiceUtils.TextLanguageServiceGuid)
									parser = CodeParserEnum.Text;

								_cachedByGuidLanguages.Add(languageGuid, parser);
							}

							return _cachedByGuidLanguages[languageGuid];
						}
					}
				}
			}

			return CodeParserEnum.Text;
		}
	}
}
