/*
 * Base class for structure parsers: it holds the file text, the compared file, the language and
 * the editor's warning list. GetCodeTree creates the root once, a RootDescription spanning every
 * line of the text, and calls DoGetStructure against that cached root on every call. GetLines
 * returns null until the first GetCodeTree call. Warning changes go through SafeInvoker.
 */
using System;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;


class StructureParserBase : IStructureParser
{
    readonly IWarningProvider m_warningProvider;
    readonly ComparedFile m_file;        
    readonly CodeParserEnum m_LanguageType;
    readonly string m_content;
    private string[] m_lines;

    private CodeElement m_codeTree;
            

    public StructureParserBase(string content, FileCompareControl compare, FileCompareUnit file)
    {
        m_content = content;
        m_file = file.ComparedFile;
        // If the editor doesn't implement IWarningProvider, this is null and both warning methods
        // do nothing.
        m_warningProvider = file.Editor as IWarningProvider;
        m_LanguageType = compare.LanguageObtainService.GetLanguageParserType( file );
    }

    protected CodeParserEnum GetParserType()
    {
        return m_LanguageType;
    }

    protected string GetSourceText()
    {
        return m_content;
    }

    protected string[] GetLines()
    {
        return m_lines;
    }

	protected virtual void DoGetStructure( CodeElement parentElement )
	{}

    protected void ReportWarning( string text )
    {
        if (m_warningProvider != null)
        {
            MethodInvoker method = new MethodInvoker(
                                       delegate()
                                       {
                                           StructureWarning warning = new StructureWarning(text);
                                           // The warning is added only when the list doesn't
                                           // already contain an equal one.
                                           if (!m_warningProvider.GetWarnings().Contains(warning))
                                               m_warningProvider.GetWarnings().Add(warning);
                                       }
                                   );
            SafeInvoker.Invoke(method);
        }
    }

    protected void ClearWarnings()
    {
        if (m_warningProvider != null)
        {
            MethodInvoker method = new MethodInvoker(delegate
                                                        {
                                                      m_warningProvider.GetWarnings().RemoveAll<StructureWarning>();
                                                        });
            SafeInvoker.Invoke(method);
        }
    }

	public CodeElement GetCodeTree()
	{
		if (m_codeTree == null)
		{
            // Splits the text once, when the root is created.
            m_lines = StringSplitHelper.GetLines( GetSourceText() );
			// Example: text with 3 lines gives the root scope (0, 3).
			m_codeTree = new CodeElement(null, new RootDescription(m_file.File), new BlockScope(0, m_lines.Length));
		}
		DoGetStructure(m_codeTree);
		return m_codeTree;			
	}
};
