namespace SYNOLIO.Mobile.Log
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using SYNOLIO.Mobile.Log.SeriLog;

    using Serilog;
    using Serilog.Core;
    using Serilog.Events;

    /// <summary>
    /// Writes through a Serilog file sink; buffering and rolling are handled by the sink, so Flush
    /// and PerformCleanup do nothing here.
    /// </summary>
    public class TextFileLogger : ILogger
    {
        private readonly Logger seriLogger;

        public bool IsDisposed { get; private set; }

        public TextFileLogger(string logFilePath, int maxLogFileKB)
        {
            // The template uses the standard Level, not the Log4NetLevel or CustomDate properties
            // the enrichers add; ThreadId is filled only when it is set by ForContext.
            var template =
                "{Timestamp:M/d/yyyy HH:mm:ss.fff} [{ThreadId}] {Level} TextFileLogger [] - {Message:lj}{NewLine}";
            var configuration = new LoggerConfiguration()
                               .MinimumLevel.Information()
                               .Enrich.With<Log4NetLevelMapperEnricher>()
                               .Enrich.With<DateTimeEnricher>()
                               .WriteTo.File(
                                   logFilePath,
                                   outputTemplate: template,
                                   fileSizeLimitBytes: maxLogFileKB * 1024,
                                   shared: true,
                                   rollOnFileSizeLimit: true,
                                   retainedFileCountLimit: 6);

            this.seriLogger = configuration.CreateLogger();
        }

        /// <summary>
        /// truncateLogFileKB is accepted and not used; size is limited by maxLogFileKB alone.
        /// </summary>
        public TextFileLogger(string logFilePath, int maxLogFileKB, int truncateLogFileKB)
            : this(logFilePath, maxLogFileKB)
        {
        }

        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        public void LogMessage(string message)
        {
            // Null, empty or whitespace messages are dropped without any error.
            if (this.IsDisposed || String.IsNullOrWhiteSpace(message))
            {
                return;
            }
            // The message is passed as a message template, so braces in the text are parsed as
            // template properties.
            seriLogger.Information(message);
        }

        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="threadId">The thread identifier.</param>
        public void LogMessage(string message, string threadId)
        {
            if (this.IsDisposed || String.IsNullOrWhiteSpace(message))
            {
                return;
            }
            seriLogger.ForContext("ThreadId", threadId).Information(message);
        }

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="errorMessage">The error which caused the exception.</param>
        /// <param name="threadId">The thread identifier.</param>
        public void LogError(string errorMessage, string threadId)
        {
            if (this.IsDisposed || String.IsNullOrWhiteSpace(errorMessage))
            {
                return;
            }

            seriLogger.ForContext("ThreadId", threadId).Error(errorMessage);
           
        }

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="error">The error which caused the exception.</param>
        /// <param name="extraInfo">extra key value info to log about the error.</param>
        public void LogError(string error, Dictionary<string, string> extraInfo = null)
        {
            if (this.IsDisposed || String.IsNullOrWhiteSpace(error))
            {
                return;
            }

            // The null-conditional compares null with 0 as false, so a null dictionary skips this
            // block.
            if (extraInfo?.Count > 0)
            {
                var extraInfoSb = new StringBuilder();
                foreach (var kvp in extraInfo)
                {
                    extraInfoSb.AppendLine().Append(kvp.Key).Append(": ").Append(kvp.Value);
                }

                var sb = new StringBuilder(error);
                sb.Append("\nExtra Information: ").Append(extraInfoSb).AppendLine();
                error = sb.ToString();
            }

            seriLogger.Error(error);
        }

        /// <summary>
        /// Log an exception to the log file.
        /// </summary>
        /// <param name="exception">The exception to be logged.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="extraInfo">extra key value info to log about the exception.</param>
        /// <param name="attachments">filenames to attach to the notification. Not currently used in the TextFileLogger.</param>
        /// <param name="unhandled">if set to <c>true</c> [unhandled].</param>
        public void LogException(
            Exception exception,
            string caller = null,
            Dictionary<string, string> extraInfo = null,
            IReadOnlyList<string> attachments = null,
            bool unhandled = false)
        {
            if (this.IsDisposed || exception == null)
            {
                return;
            }

            var exceptionMessageBuilder = new StringBuilder();
            if (unhandled)
            {
                exceptionMessageBuilder.AppendLine().AppendLine("----- UNHANDLED EXCEPTION ------").AppendLine();
            }
            else
            {
                exceptionMessageBuilder.AppendLine("******* Start Exception *******");
            }

            if (!String.IsNullOrWhiteSpace(caller))
            {
                exceptionMessageBuilder.Append("Caller: ").Append(caller).AppendLine().AppendLine();
            }

            var exceptionLevel = 0;
            // Walks the InnerException chain, numbering levels from 0 at the outermost exception.
            while (exception != null)
            {
                exceptionMessageBuilder.Append(" [Level ").Append(exceptionLevel++).Append("] ").Append(
                    exception.GetType().FullName).Append(": ").AppendLine(exception.Message);
                // An exception that was never thrown has no stack trace, so only its type and
                // message are written.
                if (exception.StackTrace != null)
                {
                    exceptionMessageBuilder.AppendLine(exception.StackTrace).AppendLine();
                }
                exception = exception.InnerException;
            }

            if (extraInfo?.Count > 0)
            {
                exceptionMessageBuilder.AppendLine().Append("Extra Information: ");
                foreach (var kvp in extraInfo)
                {
                    exceptionMessageBuilder.AppendLine().Append(kvp.Key).Append(": ").Append(kvp.Value);
                }

                exceptionMessageBuilder.AppendLine();
            }

            if (unhandled)
            {
                exceptionMessageBuilder.AppendLine("----- END UNHANDLED EXCEPTION ------");
            }
            else
            {
                exceptionMessageBuilder.AppendLine("******* End Exception *******");
            }

            // Written as a single error entry. It is dropped if the text is only whitespace, which
            // cannot happen because a header is always added.
            this.LogError(exceptionMessageBuilder.ToString());
        }

        /// <summary>
        /// Performs a flush of the unwritten buffers.
        /// </summary>
        public void Flush()
        {

        }

        /// <summary>
        /// performs any required cleanup such as archving the log file so the log file is not over grown
        /// </summary>
        public void PerformCleanup()
        {
            
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            this.IsDisposed = true;

            try
            {
                // Disposing flushes and closes the sink; later calls return early because of
                // IsDisposed.
                this.seriLogger.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
