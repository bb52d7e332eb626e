using System.Collections.Generic;
using System.Text;

namespace CodeCompareCmd
{
  /// <summary>
  /// Splits a command line into tokens at white space outside double quotes (the quotes are
  /// dropped). A token starting with '-' is an option; paths starting with '/' are values.
  /// Example: <c>-T1 "my title" a.txt</c> gives the option "-T1" and the values "my title", "a.txt".
  /// </summary>
  public static class CommandLineParser
  {
    public static List<CommandLineArgument> Parse(string commandLine)
    {
      var result = new List<CommandLineArgument>();
      var token = new StringBuilder();
      bool inQuotes = false;
      bool hasToken = false;
      foreach (char c in (commandLine ?? string.Empty) + " ")
      {
        if (c == '"')
        {
          inQuotes = !inQuotes;
          hasToken = true;
        }
        else if (char.IsWhiteSpace(c) && !inQuotes)
        {
          if (hasToken)
          {
            string text = token.ToString();
            result.Add(new CommandLineArgument(text, text.Length > 1 && text[0] == '-'));
          }
          token.Length = 0;
          hasToken = false;
        }
        else
        {
          token.Append(c);
          hasToken = true;
        }
      }
      return result;
    }
  }
}
