/*
 * Describes an interface element: its name, visibility, base type names and the line where its
 * body starts. GetRelevance extends the base score with interface-specific matches so that similar
 * interfaces can be paired.
 */
using System;
using System.Collections.Generic;

namespace Devart.FileCompare
{
  public class InterfaceDescription : ElementDescriptionBase, IBodyContainer, IModifierableElement
  {
    private readonly AccessType visibilityModifier;
    private readonly List<string> baseTypes;
    private int bodyStartLine;

    public InterfaceDescription(string interfaceName, AccessType visibilityModifier, List<string> baseTypes, int bodyStartLine)
      : base(interfaceName)
    {
      this.visibilityModifier = visibilityModifier;
      this.baseTypes = baseTypes;
      this.bodyStartLine = bodyStartLine;
    }

    public override ElementType Type
    {
      get { return ElementType.Interface; }
    }

    public AccessType VisibilityModifier
    {
      get { return visibilityModifier; }
    }

    public virtual bool IsStatic
    {
      get { return false; }
    }

    public string[] BaseTypes
    {
      // Returns a new array on each call, so callers cannot modify the stored list through it.
      get { return baseTypes.ToArray(); }
    }

    /// <summary>
    /// The score is the base relevance plus 2 for the same visibility, plus 2 for the same number
    /// of base types, plus 5 for each of other's base types found in this list. Example: both
    /// public, with [A, B] against [B, C], gives base + 2 + 2 + 5 = base + 9. A non-interface gets
    /// only the base score.
    /// </summary>
    public override int GetRelevance(ElementDescriptionBase other)
    {
      InterfaceDescription idesc = other as InterfaceDescription;
      int result = base.GetRelevance(other);
      if (idesc != null)
      {
        if (VisibilityModifier == idesc.VisibilityModifier)
          result += 2;
        if (BaseTypes.Length == idesc.BaseTypes.Length)
          result += 2;
        foreach(string baseType in idesc.BaseTypes)
          if (baseTypes.Contains(baseType))
            result += 5;
      }
      return result;
    }

    public int BodyStartLine
    {
      get { return bodyStartLine; }
      set { bodyStartLine = value; }
    }
  }
}
