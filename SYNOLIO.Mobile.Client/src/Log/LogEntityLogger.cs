/*
 * Turns error and exception reports into log entities and posts them through the mobile entity
 * manager; plain messages, Flush and PerformCleanup do nothing. Each report creates one entity
 * from the factory, or with new T() when no factory was given, marks it as an error and puts the
 * formatted text in Message. Dispose only sets IsDisposed.
 */
using SYNOLIO.Mobile.Entity.Log;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Log
{
    public class LogEntityLogger<T> : SYNOLIO.Mobile.Log.ILogger, IDisposable
        where T : LogEntity, new()
    {
        private readonly Func<T> entityFactory;
        private readonly IMobileEntityManager entityManager;
        private readonly bool logErrorsOnly;
        public bool IsDisposed { get; private set; }

        public LogEntityLogger(IMobileEntityManager entityManager, Func<T> entityFactory, bool logErrorsOnly)
        {
            if(entityManager == null)
            {
                throw new ArgumentException("Missing Required argument 'entityManager'", nameof(entityManager));
            }
            this.entityManager = entityManager;

            if (entityFactory == null)
            {
                throw new ArgumentException("Missing Required argument 'entityFactory'", nameof(entityFactory));
            }
            this.entityFactory = entityFactory;

            this.logErrorsOnly = logErrorsOnly;
        }

        /// <summary>
        /// Without a factory, LogError and LogException create entities with new T().
        /// </summary>
        public LogEntityLogger(IMobileEntityManager entityManager, bool logErrorsOnly)
        {
            if (entityManager == null)
            {
                throw new ArgumentException("Missing Required argument 'entityManager'", nameof(entityManager));
            }
            this.entityManager = entityManager;
            this.logErrorsOnly = logErrorsOnly;
        }


        public void LogMessage(string message, Dictionary<string, string> extraInfo = null)
        {
        }

        public void LogMessage(string message)
        {
        }

        public void LogMessage(string message, string threadId)
        {
        }

        public void LogError(string error, Dictionary<string, string> extraInfo = null)
        {
            // Example: "disk full" becomes "* [ERR] <local time> : disk full", with the time
            // formatted by the current culture.
            error = string.Format("* [ERR] {0} : {1}", DateTime.Now, error);
            T entity = entityFactory == null ? new T() : entityFactory();
            entity.IsError = true;
            entity.Message = error;
            entityManager.Post(entity);
        }

        public void LogException(Exception exception, string caller = null, Dictionary<string, string> extraInfo = null, IReadOnlyList<string> attachments = null, bool unhandled = false)
        {
            if (exception == null)
            {
                return;
            }
            string message = "******* Start Exception *******\r\n";
            // Only the outermost exception's stack trace is kept; it is captured before the loop
            // below replaces exception with each inner exception in turn.
            string stackTrace = exception.StackTrace;
            var exceptionLevel = 0;
            while (exception != null)
            {
                // Example: an exception that wraps one inner exception gives " [Level 0] outer
                // message" followed by " [Level 1] inner message".
                message = message + " [Level " + exceptionLevel++ + "] " + exception.Message + "\r\n";
                exception = exception.InnerException;
            }
            message = message + "\r\n\r\n" + stackTrace + "\r\n";
            // Each extra pair is appended as "key: value" on its own line, inside an "Extra
            // Information" section placed before the end marker.
            if (extraInfo != null && extraInfo.Count > 0)
            {
                string info = string.Empty;
                foreach (KeyValuePair<string, string> entry in extraInfo)
                {
                    info = info + "\n" + entry.Key + ": " + entry.Value;
                }
                message = message + "\n\nExtra Information: " + info + "\n\n";
            }

            message += "******* End Exception *******\r\n";
            T entity = entityFactory == null ? new T() : entityFactory();
            entity.IsError = true;
            entity.Message = message;
            entityManager.Post(entity);
        }

        public void Flush()
        {
        }

        public void PerformCleanup()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// Adds a settable Parameters dictionary, which stays null until it is assigned.
    /// </summary>
    public class MobileException : Exception
    {
        public MobileException(string message) 
            : base(message)
        {
        }

        public Dictionary<string, string> Parameters { get; set; }
    }
}
