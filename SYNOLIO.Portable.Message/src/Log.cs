using System;

namespace SYNOLIO.Portable.Message
{
    // The messaging library's log. Entries go to <see cref="Writer"/>; with no writer set they are
    // dropped. Arguments are formatted into the message only when some are given.
    public static class Log
    {
        public static ILogWriter Writer { get; set; }

        public static void Trace(string message, params object[] args)
        {
            Write(LogEntryLevel.Trace, message, args);
        }

        public static void Debug(string message, params object[] args)
        {
            Write(LogEntryLevel.Debug, message, args);
        }

        public static void Warning(string message, params object[] args)
        {
            Write(LogEntryLevel.Warning, message, args);
        }

        public static void Error(string message, params object[] args)
        {
            Write(LogEntryLevel.Error, message, args);
        }

        public static void Exception(Exception exception, string message = null, LogEntryLevel level = LogEntryLevel.Error)
        {
            Write(level, (message == null ? "" : message + Environment.NewLine) + exception, null);
        }

        private static void Write(LogEntryLevel level, string message, object[] args)
        {
            var writer = Writer;
            if (writer == null)
                return;

            writer.Write(level, args != null && args.Length > 0 ? string.Format(message, args) : message);
        }
    }
}
