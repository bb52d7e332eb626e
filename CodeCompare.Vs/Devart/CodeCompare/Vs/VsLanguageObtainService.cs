/*
 * Picks a code parser for a compare unit from the language service behind its editor. The editor's
 * language service GUID is compared with the GUIDs registered for a fixed set of extensions, and
 * the first match decides the parser. That result is cached per GUID in a static dictionary shared
 * by all instances under one lock.
 */
using System;
using System.Collections.Generic;
using Devart.Common.IoC;
using Devart.FileCompare;
using Guid = System.Guid;


namespace Devart.CodeCompare.Vs
{
	public class VsLanguageObtainService : ILanguageObtainService
	{
		public VsLanguageObtainService(IocServiceProvider serviceProvider)
		{
			compareControl = serviceProvider.Resolve<Devart.FileCompare.FileCompareControl>();
		}
		
		public CodeParserEnum GetLanguageParserType(Devart.FileCompare.FileCompareUnit unit)
		{
		    if (unit == null)
		    {
		        throw new ArgumentNullException("unit");
		    }

		    VsEditorAdapter editorAdapter = unit.Editor as VsEditorAdapter;
			// Editors that are not a VsEditorAdapter, and GUIDs matching no extension, get None
			// without caching, so the search repeats on each call.
			if (editorAdapter != null)
			{
				var guid = VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(editorAdapter);

                lock (parsersCacheSync)
				{
					if (parsersCache.TryGetValue(guid, out CodeParserEnum parserEnum))
						return parserEnum;
				}
				
				foreach (var pair in extensionsToParser)
				{
					var curGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(pair.Key);
					if (curGuid == guid)
					{
						var parserType = pair.Value;
						// If the matched GUID is the plain text language service, None is cached
						// instead of the extension's parser.
						if (curGuid == VsLanguageServiceUtils.TextLanguageServiceGuid)
							parserType = CodeParserEnum.None;
						lock (parsersCacheSync)
						{
							// Another thread may have cached the GUID between the two locks, so
							// the add is guarded.
							if (!parsersCache.ContainsKey(guid))
							{
								parsersCache.Add(guid, parserType);
							}
						}
						return parserType;
					}
				}
			}
			return CodeParserEnum.None;
		}

		private static readonly Dictionary<string, CodeParserEnum> extensionsToParser = new Dictionary<string, CodeParserEnum>
		{
			{ ".cs", CodeParserEnum.CSharp },
			{ ".cpp", CodeParserEnum.Cpp },
			{ ".vb", CodeParserEnum.VisualBasic },
			{ ".js", CodeParserEnum.JavaScript },
			{ ".xml", CodeParserEnum.Xml },
			{ ".xaml", CodeParserEnum.Xml }
		};

		private static readonly Dictionary<Guid, CodeParserEnum> parsersCache = new Dictionary<Guid, CodeParserEnum>();
		private static readonly object parsersCacheSync = new object();
		
		private readonly Devart.FileCompare.FileCompareControl compareControl;
	}
}
