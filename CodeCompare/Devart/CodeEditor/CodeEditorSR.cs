namespace Devart.CodeEditor
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Resources;

	/// <summary>
	///		A strongly-typed resource class, for looking up localized strings.
	/// </summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	internal class CodeEditorSR
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal CodeEditorSR()
		{
		}

		/// <summary>
		///		Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager temp = new ResourceManager("Devart.CodeEditor.Resources.CodeEditorResources", typeof(CodeEditorSR).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///		Overrides the current thread's CurrentUICulture property for all
		///		resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Devart.TextEditor.EditCodeCompletionBar.DisplayName.
		/// </summary>
		internal static string EditCodeCompletionBar_DisplayName
		{
			get
			{
				return ResourceManager.GetString("EditCodeCompletionBar_DisplayName", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to _Comment Selection.
		/// </summary>
		internal static string EditCommentCodeCmdText
		{
			get
			{
				return ResourceManager.GetString("EditCommentCodeCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Comment the selected lines.
		/// </summary>
		internal static string EditCommentCodeCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditCommentCodeCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Complete _Word.
		/// </summary>
		internal static string EditCompleteWordCmdText
		{
			get
			{
				return ResourceManager.GetString("EditCompleteWordCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Finish typing the current word.
		/// </summary>
		internal static string EditCompleteWordCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditCompleteWordCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to List _Members.
		/// </summary>
		internal static string EditListMembersCmdText
		{
			get
			{
				return ResourceManager.GetString("EditListMembersCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Display available autocompletion options.
		/// </summary>
		internal static string EditListMembersCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditListMembersCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Parameter _Info.
		/// </summary>
		internal static string EditParameterInfoCmdText
		{
			get
			{
				return ResourceManager.GetString("EditParameterInfoCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Display parameter information.
		/// </summary>
		internal static string EditParameterInfoCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditParameterInfoCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Quick Info.
		/// </summary>
		internal static string EditQuickInfoCmdText
		{
			get
			{
				return ResourceManager.GetString("EditQuickInfoCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Display expression type and value.
		/// </summary>
		internal static string EditQuickInfoCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditQuickInfoCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to _Uncomment Selection.
		/// </summary>
		internal static string EditUncommentCodeCmdText
		{
			get
			{
				return ResourceManager.GetString("EditUncommentCodeCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Uncomment the selected lines.
		/// </summary>
		internal static string EditUncommentCodeCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditUncommentCodeCmdToolTip", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Go To Definition.
		/// </summary>
		internal static string GotoDefinitionCmdText
		{
			get
			{
				return ResourceManager.GetString("GotoDefinitionCmdText", resourceCulture);
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Go to where the symbol under the caret is defined.
		/// </summary>
		internal static string GotoDefinitionCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("GotoDefinitionCmdToolTip", resourceCulture);
			}
		}
	}
}
