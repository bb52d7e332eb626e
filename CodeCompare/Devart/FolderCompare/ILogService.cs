/*
 * Logging contract: clear the log, add a message, and show the collected messages, optionally
 * clearing them.
 */
namespace Devart.FolderCompare
{
    public interface ILogService
    {
        void Clear();

        void WriteMessage(string message);

        void ShowMessages(bool bClear);
    }
}
