/*
 * A sink for log lines, with levels ordered from Trace at 0 up to Error at 4.
 */
namespace SYNOLIO.Portable.Message
{
    public interface ILogWriter
    {
        void Write(LogEntryLevel level, string message);
    }

    public enum LogEntryLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4
    }
}
