namespace CodeCompareCmd
{
  /// <summary>
  /// One token of the launcher's command line: an option name such as "-WAIT" (IsCommand) or a
  /// value/path.
  /// </summary>
  public class CommandLineArgument
  {
    public CommandLineArgument(string argumentName, bool isCommand)
    {
      this.ArgumentName = argumentName;
      this.IsCommand = isCommand;
    }

    public string ArgumentName { get; private set; }

    public bool IsCommand { get; private set; }
  }
}
