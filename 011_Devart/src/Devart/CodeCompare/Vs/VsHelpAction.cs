using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Utils;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Implements the action that shows help content.
  /// </summary>
  public class VsHelpAction : IAction
  {

#region [Constructors]

    /// <summary>
    /// Initializes a new instance of the VsHelpAction class.
    /// </summary>
    public VsHelpAction()
    {
    }

#endregion
#region [IAction implementation]

    /// <summary>
    /// Gets a value indicating whether the action is enabled.
    /// </summary>
    public virtual bool Enabled
    {
      get { return true; }
    }

    /// <summary>
    /// Gets a description of the action.
    /// </summary>
    public virtual string Description
    {
      get { return ResourceStrings.ResolveString(-971269105); }
    }

    /// <summary>
    /// Executes the action.
    /// </summary>
    /// <param name="args">Command identifier.</param>
    /// <returns>True if the command is completed success; otherwise false.</returns>
    public bool Execute(params object[] args)
    {
      // This test switch throws before the try block, so the error-report path sees the exception.
      if (TestUtils.TestErrorReports)
        throw new InvalidOperationException(ResourceStrings.ResolveString(-971269059));

      bool result = false;

      try
      {
        // A failure to show help is traced, and the method returns false rather than throwing.
        OnlineDocumentationHelper.ShowHelp(null);
        result = true;
      }
      catch (Exception exception)
      {
        Tracer.WriteError(exception);
      }

      return result;
    }

#endregion
    
  }
}
