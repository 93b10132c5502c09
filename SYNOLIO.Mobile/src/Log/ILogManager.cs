namespace SYNOLIO.Mobile.Log
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Log Manager is a class for logging to file.
    /// </summary>
    public interface ILogManager :IDisposable
    {
        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        void LogMessage(string message);
        
        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="threadId">The thread identifier.</param>
        void LogMessage(string message, string threadId);

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="error">The error which caused the exception.</param>
        /// <param name="extraInfo">extra key value info to log about the error.</param>
        void LogError(string error, Dictionary<string, string> extraInfo = null);
        
        /// <summary>
        /// Log an exception to the log file.
        /// </summary>
        /// <param name="exception">The exception to be logged.</param>
        /// <param name="title">The caller.</param>
        /// <param name="extendedData">extra key value info to log about the exception.</param>
        /// <param name="actionStack">filenames to attach to the notification.</param>
        /// <param name="unhandled">if set to <c>true</c> [unhandled].</param>
        void LogException(
            Exception exception,
            string title = null,
            Dictionary<string, string> extendedData = null,
            IReadOnlyList<string> actionStack = null,
            bool unhandled = false);

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="extraInfo">extra key value info to log.</param>
        void LogException(string error, Exception exception, Dictionary<string, string> extraInfo = null);

        /// <summary>
        /// Allows the turning off of info logging.
        /// INFO (or NOTICE) logs should be turned off  by default but left available for internal debugging.
        /// </summary>
        void TurnInfoLoggingOff();

        /// <summary>
        /// Turn the info logging on.  Info logs are on by default it is up to the consumer to turn off if not required.
        /// </summary>
        void TurnInfoLoggingOn();
    }
}
