/*
 * Lets an implementing object report its warnings as one collection.
 */
namespace Devart.FileCompare
{
    using Devart.CodeCompare;

    public interface IWarningProvider
    {
        WarningCollection GetWarnings();
    }
}
