/*
 * Describes a macro element, reporting ElementType.Macro and otherwise behaving exactly like
 * OtherDescription.
 */
using System;

namespace Devart.FileCompare
{
  public class MacroDescription : OtherDescription
  {
    public MacroDescription(string elementName)
      : base(elementName)
    {
    }

    public override ElementType Type
    {
      get { return ElementType.Macro; }
    }
  }
}
