/*
 * Turns Roslyn C# syntax nodes into element descriptions, each paired with the node's block scope
 * and a flag saying whether its children are worth visiting. The described nodes are namespaces,
 * types, methods, properties, delegates, events, using directives, enum members and fields.
 * CreateElementDescription chooses by the node's syntax type and returns null for anything it does
 * not describe. Field declarations take a separate path because one declaration can introduce
 * several variables: IsFieldDeclaration recognises them, and GetFieldVariablesInfo yields one
 * entry per variable. Private helpers work out the access level from modifiers and the parent
 * node, build parameter type strings with their modifier prefixes, and turn tokens into one-based
 * line numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
    public class CSharpElementDescriptionFactory : RoslynElementDescriptionFactoryBase
    {
        public CSharpElementDescriptionFactory()
        {
        }

        #region RoslynElementDescriptionFactoryBase members

        /// <summary>
        /// The scope is computed for every node, even one that ends up with a null result.
        /// hasChildren becomes true only for namespaces and type declarations, which includes enums
        /// so that their members can be described.
        /// </summary>
        public override ElementDescriptionBase CreateElementDescription(SyntaxNode parserNode, out BlockScope scope,
                                                                        out bool hasChildren)
        {
            hasChildren = false;
            scope = GetBlockScope(parserNode);

            if (parserNode is NamespaceDeclarationSyntax)
            {
                hasChildren = true;
                NamespaceDeclarationSyntax namespaceDeclaration = (NamespaceDeclarationSyntax)parserNode;
                // The namespace's start line is that of its opening brace; GetStartLine gives -1
                // when the brace is missing from the parse.
                return new NamespaceDescription(namespaceDeclaration.Name.ToString(),
                    GetStartLine(namespaceDeclaration.OpenBraceToken));
            }
            if (parserNode is BaseTypeDeclarationSyntax)
            {
                hasChildren = true;
                return GetTypeDeclarationDescription(parserNode);
            }
            if (parserNode is BaseMethodDeclarationSyntax)
            {
                return GetMethodDeclarationDescription(parserNode);
            }
            if (parserNode is PropertyDeclarationSyntax)
            {
                PropertyDeclarationSyntax property = (PropertyDeclarationSyntax)parserNode;
                // With no accessor list, as in an expression-bodied "int X => 1;", the property
                // counts as readable and not writable. Otherwise each flag is true only if a get
                // or set accessor is written out.
                return new PropertyDescription(property.Identifier.Text, GetAccessType(property.Modifiers, property.Parent),
                    property.Type.ToString(), property.AccessorList != null ? property.AccessorList.Accessors.Any(a => a.Kind() == Microsoft.CodeAnalysis.CSharp.SyntaxKind.GetAccessorDeclaration) : true,
                    property.AccessorList != null ? property.AccessorList.Accessors.Any(a => a.Kind() == Microsoft.CodeAnalysis.CSharp.SyntaxKind.SetAccessorDeclaration) : false, property.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword));
            }
            if (parserNode is DelegateDeclarationSyntax)
            {
                DelegateDeclarationSyntax delegateDeclaration = (DelegateDeclarationSyntax)parserNode;
                List<Parameter> parameters = GetParameterList((delegateDeclaration.ParameterList).Parameters);
                return new DelegateDescription(delegateDeclaration.Identifier.Text, GetAccessType(delegateDeclaration.Modifiers, delegateDeclaration.Parent),
                    delegateDeclaration.ReturnType.ToString(), parameters);
            }
            if (parserNode is EventDeclarationSyntax)
            {
                EventDeclarationSyntax eventDeclaration = (EventDeclarationSyntax)parserNode;
                // Add and remove flags reflect only the accessors explicitly written in the
                // event's accessor block.
                return new EventDescription(eventDeclaration.Identifier.Text, GetAccessType(eventDeclaration.Modifiers, eventDeclaration.Parent),
                    eventDeclaration.Type.ToString(), eventDeclaration.AccessorList.Accessors.Any(a => a.Kind() == Microsoft.CodeAnalysis.CSharp.SyntaxKind.AddAccessorDeclaration),
                    eventDeclaration.AccessorList.Accessors.Any(a => a.Kind() == Microsoft.CodeAnalysis.CSharp.SyntaxKind.RemoveAccessorDeclaration));
            }
            if (parserNode is EventFieldDeclarationSyntax)
            {
                EventFieldDeclarationSyntax eventDeclarationSyntax = (EventFieldDeclarationSyntax)parserNode;
                // Only the first declarator is described, so "event EventHandler A, B;" yields a
                // description for A alone. Field-like events have no written accessors, so both
                // accessor flags are false.
                VariableDeclaratorSyntax variableDeclaration = eventDeclarationSyntax.Declaration.Variables.First();
                return new EventDescription(variableDeclaration.Identifier.Text, GetAccessType(eventDeclarationSyntax.Modifiers, eventDeclarationSyntax.Parent),
                    eventDeclarationSyntax.Declaration.Type.ToString(), false, false);
            }
            // Only the imported name's text is kept.
            if (parserNode is UsingDirectiveSyntax)
                return new ImportDescription(((UsingDirectiveSyntax)parserNode).Name.ToString());
            // Enum members carry no type, no value text and AccessType.None, and they are never
            // static.
            if (parserNode is EnumMemberDeclarationSyntax)
                return new FieldDescription(((EnumMemberDeclarationSyntax)parserNode).Identifier.Text, String.Empty, String.Empty, AccessType.None, false);

            // Field declarations also land here; they are described through GetFieldVariablesInfo
            // instead.
            return null;
        }

        public override bool IsFieldDeclaration(SyntaxNode node)
        {
            return node is FieldDeclarationSyntax;
        }
        
        /// <summary>
        /// The cast throws for any node that is not a field declaration, so callers check
        /// IsFieldDeclaration first. "private static int a, b;" yields two entries, each typed
        /// "int", Private and static.
        /// </summary>
        public override FieldVariableInfo[] GetFieldVariablesInfo(SyntaxNode fieldParserNode)
        {
            FieldDeclarationSyntax fieldDeclaration = (FieldDeclarationSyntax)fieldParserNode;
            List<FieldVariableInfo> fieldVariablesInfo = new List<FieldVariableInfo>();
            foreach (VariableDeclaratorSyntax fieldVariable in fieldDeclaration.Declaration.Variables)
            {
                FieldDescription description = new FieldDescription(fieldVariable.Identifier.Text,
                    fieldDeclaration.Declaration.Type.ToString(), string.Empty,
                    GetAccessType(fieldDeclaration.Modifiers, fieldDeclaration.Parent),
                    fieldDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword));
                // Each variable's scope comes from its own declarator rather than from the whole
                // declaration.
                fieldVariablesInfo.Add(new FieldVariableInfo(description, GetBlockScope(fieldVariable)));
            }
            return fieldVariablesInfo.ToArray();
        }

        #endregion RoslynElementDescriptionFactoryBase members

        #region Private methods

        /// <summary>
        /// The body's start line comes from the opening brace. Base types are kept as source text
        /// in their written order, e.g. "class A : B, IC" gives ["B", "IC"].
        /// </summary>
        private ElementDescriptionBase GetTypeDeclarationDescription(SyntaxNode parserNode)
        {
            BaseTypeDeclarationSyntax typeDeclaration = (BaseTypeDeclarationSyntax)parserNode;
            int typeBodyStartLine = GetStartLine(typeDeclaration.OpenBraceToken);

            List<string> baseTypes = new List<string>();
            if (typeDeclaration.BaseList != null)
                foreach (BaseTypeSyntax baseType in typeDeclaration.BaseList.Types)
                    baseTypes.Add(baseType.Type.ToString());

            AccessType accessType = GetAccessType(typeDeclaration.Modifiers, typeDeclaration.Parent);
            // An enum's underlying type is collected into baseTypes but not passed on, so "enum E
            // : byte" records no base.
            if (typeDeclaration is EnumDeclarationSyntax)
                return new EnumDescription(typeDeclaration.Identifier.Text, accessType, typeBodyStartLine);
            if (typeDeclaration is InterfaceDeclarationSyntax)
                return new InterfaceDescription(typeDeclaration.Identifier.Text, accessType, baseTypes, typeBodyStartLine);
            if (typeDeclaration is StructDeclarationSyntax)
                return new StructDescription(typeDeclaration.Identifier.Text, accessType, baseTypes, typeBodyStartLine);
            // Any type declaration that is not an enum, interface or struct is described as a
            // class, with its abstract and static modifiers.
            return new ClassDescription(typeDeclaration.Identifier.Text, accessType, baseTypes,
                typeDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.AbstractKeyword), typeBodyStartLine,
                typeDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword));
        }

        /// <summary>
        /// Modifier flags and access are read the same way for every kind of method-like member.
        /// Name and return type then depend on the concrete syntax type, and at most one of the
        /// branches below matches. A kind matched by none of them keeps an empty name and return
        /// type.
        /// </summary>
        private ElementDescriptionBase GetMethodDeclarationDescription(SyntaxNode parserNode)
        {
            BaseMethodDeclarationSyntax methodDeclaration = (BaseMethodDeclarationSyntax)parserNode;
            List<Parameter> parameters = GetParameterList(methodDeclaration.ParameterList.Parameters);

            string name = String.Empty;
            string returnType = String.Empty;
            bool isStatic = methodDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword);
            bool isVirtual = methodDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.VirtualKeyword);
            bool isAbstract = methodDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.AbstractKeyword);
            bool isOverride = methodDeclaration.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.OverrideKeyword);
            AccessType accessType = GetAccessType(methodDeclaration.Modifiers, methodDeclaration.Parent);

            if (methodDeclaration is MethodDeclarationSyntax)
            {
                MethodDeclarationSyntax methodDeclarationSyntax = (methodDeclaration as MethodDeclarationSyntax);
                name = methodDeclarationSyntax.Identifier.Text;
                returnType = methodDeclarationSyntax.ReturnType.ToString();
            }
            // Constructors keep an empty return type.
            if (methodDeclaration is ConstructorDeclarationSyntax)
            {
                ConstructorDeclarationSyntax ctorDeclarationSyntax = (methodDeclaration as ConstructorDeclarationSyntax);
                name = ctorDeclarationSyntax.Identifier.Text;
            }
            if (methodDeclaration is DestructorDeclarationSyntax)
            {
                DestructorDeclarationSyntax destructorDeclarationSyntax = (methodDeclaration as DestructorDeclarationSyntax);
                name = "~" + destructorDeclarationSyntax.Identifier.Text;
            }
            if (methodDeclaration is OperatorDeclarationSyntax)
            {
                OperatorDeclarationSyntax operatorDeclarationSyntax = (methodDeclaration as OperatorDeclarationSyntax);
                // The operator's token text is appended, e.g. "operator +" or "operator ==".
                name = "operator " + operatorDeclarationSyntax.OperatorToken.Text;
                returnType = operatorDeclarationSyntax.ReturnType.ToString();
            }
            if (methodDeclaration is ConversionOperatorDeclarationSyntax)
            {
                ConversionOperatorDeclarationSyntax conversionOperatorDeclaration = (methodDeclaration as ConversionOperatorDeclarationSyntax);
                // Every conversion operator gets the same name. Implicit and explicit conversions
                // are told apart only by their target type, which is stored as the return type,
                // and by their parameters.
                name = "operator";
                returnType = conversionOperatorDeclaration.Type.ToString();
            }

            return new MethodDescription(name, accessType, returnType, parameters, isStatic, isVirtual, isAbstract, isOverride);
        }

        /// <summary>
        /// Parameters keep their declared order, and an empty list gives an empty result.
        /// </summary>
        private List<Parameter> GetParameterList(SeparatedSyntaxList<ParameterSyntax> parameters)
        {
            List<Parameter> parameterList = new List<Parameter>();
            foreach (ParameterSyntax parameter in parameters)
                parameterList.Add(new Parameter(GetParameterType(parameter), parameter.Identifier.Text));
            return parameterList;
        }

        /// <summary>
        /// Prefixes are added in a fixed order: out, then params, then ref. For example, "ref int
        /// x" gives "ref int" and "params string[] a" gives "params string[]". Other modifiers such
        /// as this or in are not added.
        /// </summary>
        private string GetParameterType(ParameterSyntax parameter)
        {
            string parameterType = String.Empty;
            if (parameter.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.OutKeyword))
                parameterType += "out ";
            if (parameter.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.ParamsKeyword))
                parameterType += "params ";
            if (parameter.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.RefKeyword))
                parameterType += "ref ";
            return parameterType + parameter.Type.ToString();
        }

        /// <summary>
        /// Explicit modifiers win. Without one, members of an interface are public, types declared
        /// directly in a namespace or file are internal, and every other node with a parent is
        /// private; a node with no parent gets None. "protected internal" is
        /// matched through the internal check, so that pair must be tested before plain protected.
        /// </summary>
        private AccessType GetAccessType(SyntaxTokenList modifiers, SyntaxNode parent)
        {
            if (modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PublicKeyword))
                return AccessType.Public;
            if (modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.InternalKeyword))
            {
                if (modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.ProtectedKeyword))
                    return AccessType.ProtectedInternal;
                return AccessType.Internal;
            }
            // "private protected" has no internal keyword and reaches this check first, so it is
            // reported as Protected.
            if (modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.ProtectedKeyword))
                return AccessType.Protected;
            if (modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PrivateKeyword))
                return AccessType.Private;
            if (parent != null)
            {
                if (parent is InterfaceDeclarationSyntax)
                    return AccessType.Public;
                if (parent is NamespaceDeclarationSyntax || parent is CompilationUnitSyntax)
                    return AccessType.Internal;
                return AccessType.Private;
            }
            return AccessType.None;
        }

        /// <summary>
        /// A token that is missing from the parse, such as an absent brace after a syntax error,
        /// gives -1. Otherwise Roslyn's zero-based line becomes one-based, so a token on the file's
        /// first line gives 1.
        /// </summary>
        private int GetStartLine(SyntaxToken token)
        {
            if(token.IsMissing)
                return -1;

            return token.SyntaxTree.GetLineSpan(token.Span).StartLinePosition.Line + 1;
        }

        #endregion Private methods
    }
}
