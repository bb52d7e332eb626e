/*
 * Turns Visual Basic Roslyn syntax nodes into the element descriptions used for structure
 * comparison. CreateElementDescription dispatches on the node's syntax class to one of the private
 * builders and returns null for any other node. Through addChildren it tells the caller to descend
 * only into namespace and type blocks. Field declarations take a separate path, where each name
 * declared in a field statement becomes its own description. Access levels, line numbers and type
 * names all come from the syntax alone, with no semantic model.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using RC = Microsoft.CodeAnalysis.VisualBasic.Syntax;
using SC = Microsoft.CodeAnalysis.VisualBasic.SyntaxKind;
using VB = Microsoft.CodeAnalysis.VisualBasic;
using MVB = Microsoft.CodeAnalysis.VisualBasicExtensions;

namespace Devart.FileCompare
{
	public class VisualBasicElementDescriptionFactory : RoslynElementDescriptionFactoryBase
	{
		public VisualBasicElementDescriptionFactory()
		{
		}

		public override ElementDescriptionBase CreateElementDescription(SyntaxNode parserNode, out Devart.Shell.TextCompare.BlockScope scope, out bool addChildren)
		{
			scope = GetBlockScope(parserNode);
			// Only namespace and type blocks are walked further, so nothing inside a method,
			// property or event is described.
			addChildren = parserNode is RC.NamespaceBlockSyntax || parserNode is RC.TypeBlockSyntax;
			if (parserNode is RC.NamespaceBlockSyntax)
				return new NamespaceDescription(((RC.NamespaceBlockSyntax)parserNode).NamespaceStatement.Name.ToString(), GetLineNumber(parserNode));
			if (parserNode is RC.TypeBlockSyntax)
				return GetTypeDescription((RC.TypeBlockSyntax)parserNode);
			if (parserNode is RC.MethodBlockBaseSyntax)
				return GetMethodDescription((RC.MethodBlockBaseSyntax)parserNode);
			// Both the one-line statement forms and the block forms of properties and events go to
			// the same builder.
			if (parserNode is RC.PropertyBlockSyntax || parserNode is RC.PropertyStatementSyntax)
				return GetPropertyInfo(parserNode);
			if (parserNode is RC.EventBlockSyntax || parserNode is RC.EventStatementSyntax)
				return GetEventInfo(parserNode);
			// The description holds the statement text as written, without surrounding trivia,
			// e.g. "Imports System.Text".
			if (parserNode is RC.ImportsStatementSyntax)
				return new ImportDescription(parserNode.ToString());
			return null;
		}

		/// <summary>
		/// One field statement can hold several declarators, each with several names. For example,
		/// "Dim a, b As Integer, c As String" yields three descriptions: a and b typed Integer, and
		/// c typed String. Each name gets its own block scope.
		/// </summary>
		public override FieldVariableInfo[] GetFieldVariablesInfo(SyntaxNode fieldParserNode)
		{
			var node = (RC.FieldDeclarationSyntax)fieldParserNode;
			var info = new List<FieldVariableInfo>();

			foreach (var variable in node.Declarators)
			{
				foreach (var name in variable.Names)
				{
					var itemInfo = new FieldDescription(name.ToString(), 
						GetTypeNode(variable.AsClause),
						string.Empty,
						GetAccessType(node.Modifiers, node.Parent), 
						MVB.Any(node.Modifiers, SC.SharedKeyword));
					info.Add(new FieldVariableInfo(itemInfo, GetBlockScope(name)));
				}
			}

			return info.ToArray();
		}

		public override bool IsFieldDeclaration(SyntaxNode node)
		{
			return node is RC.FieldDeclarationSyntax;
		}

		/// <summary>
		/// A bare Event statement reports neither add nor remove; for a Custom Event block, each
		/// flag is set when a matching accessor block or statement exists.
		/// </summary>
		private ElementDescriptionBase GetEventInfo(SyntaxNode node)
		{
			
			bool addEvent = false;
			bool removeEvent = false;

			RC.EventStatementSyntax eventNode = node as RC.EventStatementSyntax;
			RC.EventBlockSyntax eventBlockNode = node as RC.EventBlockSyntax;
			
			if (eventNode == null && eventBlockNode != null)
			{
				eventNode = eventBlockNode.EventStatement;

				addEvent = eventBlockNode.Accessors.Any(SC.AddHandlerAccessorBlock) || eventBlockNode.Accessors.Any(SC.AddHandlerAccessorStatement);
				removeEvent = eventBlockNode.Accessors.Any(SC.RemoveHandlerAccessorBlock) || eventBlockNode.Accessors.Any(SC.RemoveHandlerAccessorStatement);
			}

			// An event declared with a parameter list instead of an As clause gets an empty type.
			return new EventDescription(eventNode.Identifier.Text,
				GetAccessType(eventNode.Modifiers, eventNode.Parent),
				eventNode.AsClause != null ? eventNode.AsClause.Type.ToString() : string.Empty,
				addEvent, removeEvent);
		}

		/// <summary>
		/// For a one-line property statement, both accessor flags stay false. The type comes only
		/// from a simple As clause, so "As New" gives an empty type.
		/// </summary>
		private ElementDescriptionBase GetPropertyInfo(SyntaxNode node)
		{
			bool getBlock = false;
			bool setBlock = false;


			var propertyNode = node as RC.PropertyStatementSyntax;
			var propertyBlockNode = node as RC.PropertyBlockSyntax;
			if (propertyNode == null && propertyBlockNode != null)
			{
				propertyNode = propertyBlockNode.PropertyStatement;
				getBlock = propertyBlockNode.Accessors.Any(SC.GetAccessorBlock);
				setBlock = propertyBlockNode.Accessors.Any(SC.SetAccessorBlock);
			}

			var simpleAsClauseNode = propertyNode.AsClause as RC.SimpleAsClauseSyntax;
			string typeNode = string.Empty;

			if (simpleAsClauseNode != null)
			{
				typeNode = simpleAsClauseNode.Type.ToString();
			}

			return new PropertyDescription(propertyNode.Identifier.Text, 
				GetAccessType(propertyNode.Modifiers, node.Parent), 
				typeNode, getBlock, setBlock, MVB.Any(propertyNode.Modifiers, SC.SharedKeyword));
		}

		/// <summary>
		/// Each Inherits statement is stored as its full text, e.g. "Inherits Base", and Implements
		/// statements are not collected. Interface, Structure and Module blocks get their own
		/// description classes, and any other type block becomes a ClassDescription.
		/// </summary>
		private ElementDescriptionBase GetTypeDescription(RC.TypeBlockSyntax node)
		{
			var inheritedClasses = new List<string>();
			RC.TypeStatementSyntax typeNode = node.BlockStatement;
			
			int lineStart = GetLineNumber(typeNode);
			AccessType accessType = GetAccessType(typeNode.Modifiers, node.Parent);
			foreach (RC.InheritsStatementSyntax inheritsStatementNode in node.Inherits)
			{
				inheritedClasses.Add(inheritsStatementNode.ToString());
			}

			if (node is RC.InterfaceBlockSyntax)
			{
				return new InterfaceDescription(typeNode.Identifier.Text, accessType, inheritedClasses, lineStart);
			}

			if (node is RC.StructureBlockSyntax)
			{
				return new StructDescription(typeNode.Identifier.Text, accessType, inheritedClasses, lineStart);
			}

			if (node is RC.ModuleBlockSyntax)
			{
				return new ModuleDescription(typeNode.Identifier.Text, accessType, inheritedClasses, MVB.Any(typeNode.Modifiers, SC.MustInheritKeyword), lineStart, MVB.Any(typeNode.Modifiers, SC.SharedKeyword));
			}

			return new ClassDescription(typeNode.Identifier.Text, accessType,
				inheritedClasses, MVB.Any(typeNode.Modifiers, SC.MustInheritKeyword), lineStart, MVB.Any(typeNode.Modifiers, SC.SharedKeyword));
		}

		private List<Parameter> GetParameters(SeparatedSyntaxList<RC.ParameterSyntax> param)
		{
			var parametersInfo = new List<Parameter>();
			foreach (var parameterNode in param)
			{
				parametersInfo.Add(new Parameter(GetParameterTypeInfo(parameterNode), parameterNode.Identifier.Identifier.Text));
			}
			return parametersInfo;
		}

		/// <summary>
		/// The prefix comes from the modifiers: ParamArray adds "ref " and ByRef adds "out " before
		/// the declared type. For example, "ByRef x As Integer" gives "out Integer", and a
		/// parameter without an As clause yields only the prefix.
		/// </summary>
		private string GetParameterTypeInfo(RC.ParameterSyntax parameterNode)
		{
			string typeInfo = string.Empty;
			if (parameterNode.Modifiers.Any(SC.ParamArrayKeyword))
			{
				typeInfo += "ref ";
			}

			if (parameterNode.Modifiers.Any(SC.ByRefKeyword))
			{
				typeInfo += "out ";
			}
			return typeInfo + (parameterNode.AsClause != null ? parameterNode.AsClause.Type.ToString() : string.Empty);
		}

		/// <summary>
		/// Sub and Function blocks take their identifier and As clause, constructors are named New,
		/// and operators get "Operator" plus the token, e.g. "Operator+". Any other method-block
		/// kind keeps an empty name and return type.
		/// </summary>
		private ElementDescriptionBase GetMethodDescription(RC.MethodBlockBaseSyntax node)
		{
			var methodNode = node.BlockStatement;
			var parameters = new List<Parameter>();

			// A declaration written without parentheses has no parameter list and gets an empty
			// one.
			if (methodNode.ParameterList != null)
			{
				parameters = GetParameters(methodNode.ParameterList.Parameters);
			}

			var methodName = string.Empty;
			var returnType = string.Empty;

			var isStatic = MVB.Any(methodNode.Modifiers, SC.SharedKeyword);
			var isOverridable = MVB.Any(methodNode.Modifiers, SC.OverridableKeyword);
			var isMustOverride = MVB.Any(methodNode.Modifiers, SC.MustOverrideKeyword);
			var isOverrides = MVB.Any(methodNode.Modifiers, SC.OverridesKeyword);
			AccessType accessType = GetAccessType(methodNode.Modifiers, node.Parent);

			if (node is RC.MethodBlockSyntax)
			{
				var rc = (node as RC.MethodBlockSyntax).SubOrFunctionStatement;
				methodName = rc.Identifier.Text;
				if (rc.AsClause != null)
				{
					returnType = rc.AsClause.Type.ToString();
				}
				if (methodName.Equals("Main", StringComparison.InvariantCultureIgnoreCase) && isOverrides)
				{
					methodName = "Extension" + methodName;
				}
			}

			if (node is RC.ConstructorBlockSyntax)
			{
				methodName = "New";
			}

			if (node is RC.OperatorBlockSyntax)
			{
				var operatorNode = node as RC.OperatorBlockSyntax;
				methodName = "Operator" + operatorNode.OperatorStatement.OperatorToken.Text;
				returnType = operatorNode.OperatorStatement.AsClause.Type.ToString();
			}

			return new MethodDescription(methodName, accessType, returnType, parameters, isStatic, isOverridable, isMustOverride, isOverrides);
		}

		/// <summary>
		/// Only a simple As clause yields a type; "As New" and a missing clause both give an empty
		/// string.
		/// </summary>
		private string GetTypeNode(RC.AsClauseSyntax node)
		{
			if (node is RC.SimpleAsClauseSyntax)
			{
				return (node as RC.SimpleAsClauseSyntax).Type.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns a 1-based line: Roslyn lines are 0-based, so a node on the first line gives 1,
		/// while a null or missing node gives -1.
		/// </summary>
		private int GetLineNumber(SyntaxNode node)
		{
			if ((node == null) || node.IsMissing)
				return -1;
			else
				return node.SyntaxTree.GetLineSpan(node.Span).StartLinePosition.Line + 1;
		}

		/// <summary>
		/// An empty modifier list defaults to Public inside an interface and to Private elsewhere,
		/// and to None when the parent is null. A list with no access keyword, such as "Dim" or
		/// "Shared" alone, skips that default and ends at None. Public is checked first; Friend
		/// with Protected maps to ProtectedInternal, and Friend alone maps to Internal.
		/// </summary>
		private AccessType GetAccessType(SyntaxTokenList tokenList, SyntaxNode parent)
		{
			if (tokenList.Count == 0 && parent != null)
			{
				if (parent is RC.InterfaceBlockSyntax)
				{
					return AccessType.Public;
				}
				return AccessType.Private;
			}

			if (MVB.Any(tokenList, SC.PublicKeyword))
			{
				return AccessType.Public;
			}

			if (MVB.Any(tokenList, SC.FriendKeyword))
			{
				if (MVB.Any(tokenList, SC.ProtectedKeyword))
				{
					return AccessType.ProtectedInternal;
				}
				else
				{
					return AccessType.Internal;
				}
			}

				if (MVB.Any(tokenList, SC.ProtectedKeyword))
			{
				return AccessType.Protected;
			}

			if (MVB.Any(tokenList, SC.PrivateKeyword))
			{
				return AccessType.Private;
			}

			return AccessType.None;
		}
	}
}
