using System;

namespace CodeCompareCmd.Output
{
  /// <summary>
  /// Messages and errors alike to the standard error, keeping the standard output clean for the
  /// calling tool.
  /// </summary>
  public class ErrorOutput : IOutput
  {
    public void WriteLine(string format, params object[] args)
    {
      Console.Error.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }

    public void WriteErrorLine(string format, params object[] args)
    {
      Console.Error.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }
  }
}
