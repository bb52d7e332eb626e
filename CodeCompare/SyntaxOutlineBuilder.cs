/*
 * Builds the code outline from a QWhale syntax tree. A parser from the owner's provider reparses
 * the source text, and any parse error raises a warning. Each top-level node is then turned into a
 * CodeElement subtree under root.
 */
using QWhale.Syntax;
using QWhale.Syntax.CSharp;

using Devart.FileCompare;
using Devart.Shell.TextCompare;

internal sealed class SyntaxOutlineBuilder : StructureParserBase {
  private readonly QWParserProvider _qwParserProvider;
  private readonly QWElementDescriptionFactory _qwElementFactory = new QWElementDescriptionFactory();

  public SyntaxOutlineBuilder(string typeName, FileCompareControl owner, FileCompareUnit diffUnit)
      : base(typeName, owner, diffUnit) {
    _qwParserProvider = owner.QWParserProvider;
  }

  protected override void DoGetStructure(CodeElement root) {
    QWhale.Syntax.SyntaxParser parser = _qwParserProvider.GetParser(GetSourceText(), GetParserType());
    parser.ReparseText();
    ISyntaxTree tree = parser.SyntaxTree;

    if (tree.Root.ErrorCount != 0) {
      ReportWarning(global::Devart.Shell.TextCompare.Resources.Strings.SyntaxErrorsStructureWarningText);
    }
    else {
      ClearWarnings();
    }

    if (tree.Root.ChildCount > 0) {
      foreach (ISyntaxNode node in tree.Root.ChildList) {          
        // A top-level node without a description adds nothing to the root.
        CodeElement elementItem = this.CollectAndIndicateProgress(root, node);
        if (elementItem != null) {
          root.Children.Add(elementItem);                
        }
      }
    }
  }

  private CodeElement CollectAndIndicateProgress(CodeElement parent, ISyntaxNode node) {      
    bool childrenCollected;
    
    // A null description drops the node and its whole subtree; children are visited only when the
    // factory reports that they should be.
    ElementDescriptionBase d = _qwElementFactory.CreateElementDescription(node, out childrenCollected);
    if (d == null)
      return null;
    
    BlockScope scope = new BlockScope(node.Position.Y, node.Position.Y + node.Size.Height + 1);
    CodeElement e = new CodeElement(parent, d, scope);
    if (childrenCollected) {
      foreach (ISyntaxNode child in node.ChildList) {
        CodeElement elementItem = this.CollectAndIndicateProgress(e, child);
        if (elementItem != null)
          e.Children.Add(elementItem);
      }
    }
    return e;
  }
  
}
