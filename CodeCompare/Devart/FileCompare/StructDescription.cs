/*
 * Describes a struct. Name, visibility, base types and body start line pass unchanged to
 * InterfaceDescription, and the only difference is that Type reports ElementType.Struct.
 */
using System;
using System.Collections.Generic;

namespace Devart.FileCompare
{
  public class StructDescription : InterfaceDescription
  {
    public StructDescription(string structName, AccessType visibilityModifier, List<string> baseTypes, int bodyStartLine)
      : base(structName, visibilityModifier, baseTypes, bodyStartLine)
    {
      
    }

    public override ElementType Type
    {
      get { return ElementType.Struct; }
    }
  }
}
