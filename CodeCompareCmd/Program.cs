using System;
using System.Linq;

namespace CodeCompareCmd
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      return new CompareExecutor().Execute(string.Join(" ", args.Select(a => "\"" + a + "\"")));
    }
  }
}
