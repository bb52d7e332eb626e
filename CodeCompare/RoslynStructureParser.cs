/*
 * Builds the code element tree from a Roslyn syntax tree; subclasses supply the tree and the
 * description factory. DoGetStructure reports a warning when the tree has diagnostics, clears
 * structure warnings otherwise, then converts each top-level node. BuildElement asks the factory
 * for a description, a scope and whether to descend. Field declarations expand into one element
 * per declared variable, and other children recurse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;

abstract class RoslynStructureParser : StructureParserBase
{
    protected static readonly string DefaultLabel = @"<empty>";

    private RoslynElementDescriptionFactoryBase m_descriptionFactory;

    protected abstract RoslynElementDescriptionFactoryBase CreateDescriptionFactory();

    protected abstract SyntaxTree GetSyntaxTree();

	public RoslynStructureParser(string text, FileCompareControl compare, FileCompareUnit fileUnit)
        : base(text, compare, fileUnit)
    {
        // Runs before any subclass constructor body, so CreateDescriptionFactory cannot rely on
        // fields set there.
        m_descriptionFactory = CreateDescriptionFactory();
    }

	protected override void DoGetStructure(CodeElement parentElement)
    {
        SyntaxTree tree = GetSyntaxTree();

        if (!tree.HasCompilationUnitRoot)
            return;

        // Any reported diagnostic triggers the warning, and the structure is still built.
        int errors = tree.GetDiagnostics().Count();
        if (errors != 0)
        {
            string warning = global::Devart.Shell.TextCompare.Resources.Strings.SyntaxErrorsStructureWarningText;
            ReportWarning( warning );
        }
        else
        {
            ClearWarnings();
        }

        SyntaxNode rootNode = tree.GetRoot();
        if (rootNode == null)
            return;
        
        foreach (SyntaxNode node in rootNode.ChildNodes())
        {
            CodeElement element = BuildElement( parentElement, node );
            if (element != null)
                parentElement.Children.Add( element );
        }
    }

    protected CodeElement BuildElement( CodeElement parent, SyntaxNode node )
    {
        bool addChildren;
        BlockScope scope;
        
        var description = m_descriptionFactory.CreateElementDescription(node, out scope, out addChildren);
        // A node without a description is dropped together with its whole subtree.
        if (description == null)
            return null;

        // A start at or below 0 becomes 0, and an end of 0 becomes 1. Example: (-1, 0) gives (0,
        // 1), and (0, 7) gives (0, 7).
        if (scope.StartLine <= 0)
            scope = new BlockScope(0, scope.EndLine == 0 ? 1 : scope.EndLine);

        var element = new CodeElement(parent, description, scope);

        if (addChildren)
        {
            foreach (SyntaxNode child in node.ChildNodes())
            {
                if (m_descriptionFactory.IsFieldDeclaration(child))
                {
                    // Each declared variable becomes its own child element with its own scope.
                    IEnumerable<FieldVariableInfo> infos = m_descriptionFactory.GetFieldVariablesInfo(child);
                    foreach (FieldVariableInfo info in infos)
                        element.Children.Add(new CodeElement(element, info.FieldDescription, info.BlockScope));
                }
                else
                {
                    CodeElement childElement = BuildElement(element, child);
                    if (childElement != null)
                        element.Children.Add(childElement);
                }
            }
        }

        return element;
    }
}
