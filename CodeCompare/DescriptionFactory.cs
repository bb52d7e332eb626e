/*
 * Builds an element description from one ctags line, chosen by the kind string GetLanguage
 * returns, and returns null for any kind not listed. Namespace, enum, class and struct
 * descriptions carry the line number; the other kinds are built without it.
 */
using Devart.FileCompare;

sealed class DescriptionFactory
{
    public ElementDescriptionBase CreateDescription(CtagsLine e)
    {
        switch (e.GetLanguage())
        {
            case "namespace":
                return new NamespaceDescription(e.GetName(),e.GetLineNumber());
            case "enum":
                return new EnumDescription(e.GetName(), e.GetAccess(), e.GetLineNumber());
            case "class":
                // SetAccess writes back into the CtagsLine, so anyone reading e afterwards sees
                // Private for a class that had default access.
                if (e.GetAccess() == AccessType.Default)
                    e.SetAccess(AccessType.Private);
                return new ClassDescription(e.GetName(), e.GetAccess(), e.GetBaseTypeList(), false, e.GetLineNumber(), false);
            case "function":
                // Parameters come from ParseParameters and the type-reference flag from
                // HasTypeReference; the return type is left empty.
                return new MethodDescription(e.GetName(), e.GetAccess(), string.Empty, e.ParseParameters(),  false, e.HasTypeReference(), false, false);
            case "variable":
                return new FieldDescription(e.GetName(), string.Empty, string.Empty, e.GetAccess(), false);                    
            case "struct":
                // Structs with default access become Public, while classes become Private.
                if (e.GetAccess() == AccessType.Default)
                    e.SetAccess(AccessType.Public);					
                return new StructDescription(e.GetName(), e.GetAccess(), e.GetBaseTypeList(), e.GetLineNumber());		
            // "member" produces the same field description as "variable".
            case "member":
                return new FieldDescription(e.GetName(), string.Empty, string.Empty, e.GetAccess(), false);
            case "property":
                return new PropertyDescription(e.GetName(), e.GetAccess(), string.Empty, true, true, false);
            case "macro":
                return new MacroDescription(e.GetName());
            case "typedef":
                return new TypeDefDescription(e.GetName());	
        }
        return null;
    }
}
