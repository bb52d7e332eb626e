/*
 * Describes an import element, named by its namespace, and reports ElementType.Import; every other
 * behaviour comes from ElementDescriptionBase.
 */
using System;

namespace Devart.FileCompare
{
  public class ImportDescription : ElementDescriptionBase
  {
    public ImportDescription(string nameSpace)
      : base(nameSpace)
    {
    }

    public override ElementType Type
    {
      get { return ElementType.Import; }
    }
  }
}
