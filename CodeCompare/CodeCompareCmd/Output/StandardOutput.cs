using System;

namespace CodeCompareCmd.Output
{
  /// <summary>
  /// Messages to the standard output, errors to the standard error.
  /// </summary>
  public class StandardOutput : IOutput
  {
    public void WriteLine(string format, params object[] args)
    {
      Console.Out.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }

    public void WriteErrorLine(string format, params object[] args)
    {
      Console.Error.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }
  }
}
