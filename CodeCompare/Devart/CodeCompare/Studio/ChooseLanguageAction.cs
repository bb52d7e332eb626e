/*
 * Switches the syntax language of a file compare control's editors and reports which catalog
 * language they all share. Names and indices come from LanguageCatalog; IAction.Execute takes the
 * name from the Language property when it is set, as subclasses do, or else from its first
 * argument.
 */
using System;

using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>Internal class</summary>
	public class ChooseLanguageAction : IAction
	{
		// fields
		private readonly FileCompareControl compareControl;
		private string language;

		// constructors
		public ChooseLanguageAction(FileCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		// properties
		public string[] LanguageList
		{
			get { return LanguageCatalog.GetLanguageNames(); }
		}
		public virtual string Language
		{
			get { return language; }
			set { language = value; }
		}
		public int CurrentLanguageIndex
		{
			// Returns -1 when any visible unit lacks a syntax editor or two editors differ; with
			// no visible units, the Undefined language's name is looked up.
			get
			{
				LanguageTypes language = LanguageTypes.Undefined;
				foreach (Devart.Shell.TextCompare.CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
				{
					if (unit.Editor is ISyntaxEditor)
					{
						LanguageTypes languageType = ((ISyntaxEditor)unit.Editor).LanguageType;
						// checking on the same language in all visible units
						if (language != LanguageTypes.Undefined && language != languageType)
						{
							return -1;
						}
						language = languageType;
					}
					else
					{
						return -1;
					}
				}
				return Array.IndexOf(LanguageList, LanguageCatalog.GetLanguageName(language));
			}
		}
		/// <summary>
		/// Units without a syntax editor or already in the language are skipped; others get the
		/// language's default extension, then the language type. An unknown name changes nothing,
		/// and true is returned in every case.
		/// </summary>
		public bool Execute(string languageName)
		{
			LanguageTypes language = LanguageCatalog.GetLanguageByName(languageName);
			string extension = LanguageCatalog.GetDefaultExtension(languageName);

			if (language != LanguageTypes.Undefined)
			{
				foreach (FileCompareUnit unit in compareControl.UnitsContainer)
				{
					ISyntaxEditor editor = unit.Editor as ISyntaxEditor;
					if (editor != null && editor.LanguageType != language)
					{
						unit.SetExtension(extension, false);

						editor.LanguageType = language;
					}
				}

				// recompare
				compareControl.RecompareTexts();
			}

			return true;
		}
		public bool Enabled
		{
			get
			{
				foreach (Devart.Shell.TextCompare.CompareUnit compareUnit in compareControl.UnitsContainer)
				{
					if (compareUnit.Editor is ISyntaxEditor)
					{
						return true;
					}
				}
				return false;
			}
		}
		public string Description
		{
			get { return Glossary.ChangeLanguage; }
		}

		// IAction explicit members
		bool IAction.Execute(object[] args)
		{
			// args must hold at least one element when Language is empty.
			if (!String.IsNullOrEmpty(Language))
			{
				return Execute(Language);
			}
			return Execute(args[0].ToString());
		}
	}
}
