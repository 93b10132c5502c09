namespace SYNOLIO.Mobile.Log
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Manages the Actions of Logging
    /// </summary>
    public interface ILogger :IDisposable
    {
        /// <summary>
        /// Implementations are expected to ignore calls once this is true, as TextFileLogger does.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// Log the message to the log file.
        /// </summary> 
        /// <param name="message">The message to be logged.</param>
        /// <param name="threadId">The thread identifier.</param>
        void LogMessage(
            string message,
            string threadId);

        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        void LogMessage(
            string message);

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="error">The error which caused the exception.</param>
        /// <param name="extraInfo">extra key value info</param>
        void LogError(string error, Dictionary<string, string> extraInfo = null);

        /// <summary>
        /// Log an exception to the log file.
        /// </summary>
        /// <param name="exception">The exception to be logged.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="extraInfo">extra key value info to log about the exception.</param>
        /// <param name="attachments">filenames to attach to the notification.</param>
        /// <param name="unhandled">if set to <c>true</c> [unhandled].</param>
        void LogException(
            Exception exception,
            string caller = null,
            Dictionary<string, string> extraInfo = null,
            IReadOnlyList<string> attachments = null,
            bool unhandled = false);

        /// <summary>
        /// Performs a flush of the unwritten buffers.
        /// </summary>
        void Flush();

        /// <summary>
        /// performs any required cleanup such as archving the log file so the log file is not over grown
        /// </summary>
        void PerformCleanup();
    }
}
