/*
 * Builds the code outline tree by running ctags over the document lines and turning each tag
 * written to a temporary file into a CodeElement. The run also returns line groups and line
 * numbers. FindParentElementAndScope uses the groups to give each tag an extent, consuming each
 * group it uses, and picks a parent by walking up from the previously added element, guided by the
 * two type predicates. The temporary file is deleted after reading.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Devart.FileCompare;
using Devart.Shell.TextCompare;

#region CtagsElementBuilder

internal sealed class CtagsElementBuilder : StructureParserBase {
      private readonly DescriptionFactory _elementFactory;

	public CtagsElementBuilder(string typeName, FileCompareControl owner, FileCompareUnit diffUnit)
		: base(typeName, owner, diffUnit) {
          _elementFactory = new DescriptionFactory();
	}

	protected override void DoGetStructure(CodeElement root) {
    CtagsExecutor executor = CtagsExecutorFactory.CreateExecutor(GetParserType());
		List<BlockScope> lineGroupsSrc = new List<BlockScope>();
		List<int> lineNumbersSrc = new List<int>();

		string tmpFile = null;
    try {
      executor.RunCtags(GetLines(), lineGroupsSrc, lineNumbersSrc, out tmpFile);
      ClearWarnings();
    }
    catch {
      ReportWarning(global::Devart.Shell.TextCompare.Resources.Strings.SyntaxErrorsStructureWarningText);
    }

		if (string.IsNullOrEmpty(tmpFile) || !File.Exists(tmpFile))
			return;

		CodeElement prevElementItem = root;
		try {
			using (StreamReader sr = new StreamReader(tmpFile)) {
				while (!sr.EndOfStream) {
					CtagsLine ctagsRec = new CtagsLine(sr.ReadLine());
					// A tag on one of the returned line numbers whose language matches the first
					// string is relabelled. Removing the number means a later tag on the same line
					// keeps its language.
					if (lineNumbersSrc.Contains(ctagsRec.GetLineNumber()) && ctagsRec.GetLanguage() == StringTable.hz(1687582100)) {
						lineNumbersSrc.Remove(ctagsRec.GetLineNumber());
						ctagsRec.SetLanguage(StringTable.hz(1687581952));
					}

					ElementDescriptionBase d = _elementFactory.CreateDescription(ctagsRec);
					if (d != null) {
						d.DisplayName = ctagsRec.GetDisplayName();
						CodeElement parentElement;
						BlockScope scope;
						int beginLine;
						// The search starts at the previously added element, so tag order decides
						// placement; a tag with no containing element on that chain is dropped.
						FindParentElementAndScope(prevElementItem, lineGroupsSrc, d.Type, ctagsRec.GetLineNumber(), out parentElement, out scope, out beginLine);
						if (parentElement != null) {
							IBodyContainer container;
							container = d as IBodyContainer;
							if (container != null)
								container.BodyStartLine = beginLine;
							// A parent's first child pulls the parent's body start back to the
							// child's scope start when the body was recorded as starting later.
							container = parentElement.Description as IBodyContainer;
							if (container != null && parentElement.Children.Count == 0 && container.BodyStartLine > scope.StartLine)
								container.BodyStartLine = scope.StartLine;

							CodeElement elementItem = new CodeElement(parentElement, d, scope);
							parentElement.Children.Add(elementItem);
							prevElementItem = elementItem;
						}
					}
				}
			}
		}
		finally {
			// Deletion errors are swallowed so that they cannot replace an exception thrown while
			// reading.
			try {
				File.Delete(tmpFile);
			}
			catch { }
		}
	}

  /// <summary>
  /// Types that may still parent an element whose scope compares equal to their own.
  /// </summary>
  bool ElementHasBlockScope(ElementType type) {
    switch(type) {
      case ElementType.Root: 
      case ElementType.Namespace:
      case ElementType.Interface:
      case ElementType.Class:
      case ElementType.Struct:
      case ElementType.Module:
        return true;
      default : return false;
    }
  }

  /// <summary>
  /// Types whose extent is taken from the next line group rather than only the tag's own line.
  /// </summary>
  bool ElementHasImplicitScope(ElementType type) {
    switch(type) {
      case ElementType.Namespace:
      case ElementType.Interface:
      case ElementType.Class:
      case ElementType.Struct:
      case ElementType.Enum:
      case ElementType.Delegate:
      case ElementType.Property:
      case ElementType.Event:
        return true;
    default : return false;
    }
  }

	void FindParentElementAndScope(CodeElement currElement, List<BlockScope> lineGroupsSrc, ElementType elementType, int currentBeginLine, out CodeElement parentElement, out BlockScope scope, out int beginLine) {
		parentElement = null;
		beginLine = currentBeginLine;
		int endLine = currentBeginLine + 1;
    scope = new BlockScope(currentBeginLine, currentBeginLine + 1);

    #region cut empty line fix
    if(ElementHasImplicitScope(elementType)) {
      for (int i = 0; i < lineGroupsSrc.Count; i++) {
        if(lineGroupsSrc[i].StartLine >= currentBeginLine) {
          beginLine = Math.Min(lineGroupsSrc[i].StartLine + 1, lineGroupsSrc[i].EndLine - 1);
          endLine = lineGroupsSrc[i].EndLine;
          lineGroupsSrc.RemoveAt(i);
          break;
        }
      }
    }
    #endregion

    scope = new BlockScope(currentBeginLine, endLine);
    for (CodeElement ce = currElement; ce != null; ce = ce.Parent) {
      // The first ancestor that encloses the scope becomes the parent, except a non-block type
      // whose scope is equal, which is passed over.
      if (ce.Scope.EndLine >= scope.EndLine && ce.Scope.StartLine <= scope.StartLine) {
        if(!ElementHasBlockScope(ce.Description.Type)) {
          if(ce.Scope.CompareTo(scope) == 0)
            continue;
        }
        parentElement = ce;
        return;
      }
    }
  }
}

#endregion
