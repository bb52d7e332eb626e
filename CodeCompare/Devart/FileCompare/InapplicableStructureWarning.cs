using Devart.CodeCompare;
using Devart.FileCompare.Resources;

namespace Devart.FileCompare
{
  /// <summary> Represents the warning that structure compare is inapplicable for chosen language or files. </summary>
  public class InapplicableStructureWarning : Warning
  {
    /// <summary> Constructs a new instance of the <see cref="InapplicableStructureWarning"/> class. </summary>
    public InapplicableStructureWarning()
      : base(Strings.InapplicableStructureWarningText)
    {
    }
  }
}
