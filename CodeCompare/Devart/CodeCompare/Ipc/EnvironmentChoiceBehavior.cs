/*
 * Stored preference deciding when the environment choice dialog may appear or standalone is always
 * used.
 */
using System.Windows.Forms;
using Devart.Common.Ipc;
using Devart.CodeCompare.Properties;

namespace Devart.CodeCompare.Ipc
{
  public enum EnvironmentChoiceBehavior
  {
    PromptVSOrSeveral,
    PromptSeveral,
    AlwaysUseStandalone
  }
}
