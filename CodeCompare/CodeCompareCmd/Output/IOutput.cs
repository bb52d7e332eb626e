/*
 * Abstracts output into normal and error lines, each formatted with arguments.
 */
namespace CodeCompareCmd.Output
{
  public interface IOutput
  {
    void WriteLine(string format, params object[] args);

    void WriteErrorLine(string format, params object[] args);
  }
}
