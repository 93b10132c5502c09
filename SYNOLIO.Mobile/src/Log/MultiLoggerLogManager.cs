namespace SYNOLIO.Mobile.Log
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading;
    
    /// <summary>
    /// <para>
    /// A Log Manager that allows multiple loggers at the same time for things like UI Screen Loggers, Crash Reporters, CloudLoggers along side file logging.
    /// </para>
    /// <para>
    /// The loggers are passed into the Log Manager.
    /// This allows the pattern of Dependancy Injecting in the logging 
    /// inplementation.
    /// </para>
    ///</summary>
    public class MultiLoggerLogManager : IMultiLoggerLogManager,  IDisposable
    {
        #region Private Member Variables

        /// <summary>
        /// All the current loggers registered.
        /// </summary>
        private readonly List<ILogger> loggers =new List<ILogger>();

        /// <summary>
        /// thread safe lock for accessing the loggers.
        /// </summary>
        private readonly object loggersLock = new object();

        private readonly int flushMessageBuffersPeriod;
        private readonly int performCleanupPeriodMinutes;
        private bool ignoreInfoMessages;
        private Thread maintainBuffersThread;

        private Thread maintainLogsThread;

        #endregion

        #region Constructors - Public

        public bool IsDisposed { get; private set; }
       

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLoggerLogManager"/> class.
        /// </summary>
        /// <param name="loggers">The loggers to register.</param>
        /// <param name="flushMessageBuffersPeriod">The flush message buffers period.</param>
        /// <param name="performCleanupPeriodMinutes">The perform cleanup period minutes.</param>
        public MultiLoggerLogManager(IEnumerable<ILogger> loggers, int flushMessageBuffersPeriod, int performCleanupPeriodMinutes)
        {
            // Copied on construction; later changes to the caller's sequence have no effect.
            this.loggers.AddRange(loggers);
            
            this.flushMessageBuffersPeriod = flushMessageBuffersPeriod;
            this.performCleanupPeriodMinutes = performCleanupPeriodMinutes;

            var localLoggers = this.GetLoggersThreadSafe();
            foreach (var logger in localLoggers)
            {
                // Each logger is cleaned up once on the constructing thread before the periodic
                // threads start.
                logger.PerformCleanup(); // so we don't over power the client if....client is being a ballache.
            }
            
            this.MaintainBuffers();
            this.MaintainLogs();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a collection of currently registered loggers
        /// </summary>
        /// <returns>The registered loggers.</returns>
        public ReadOnlyCollection<ILogger> GetRegisteredLoggers()
        {
            return this.GetLoggersThreadSafe();
        }
        /// <summary>
        /// Registers a (previously unregisted) logger with the system 
        /// </summary>
        /// <param name="logger">The logger.</param>
        public void RegisterLogger(ILogger logger)
        {
            lock (this.loggersLock)
            {
                // Duplicates are not checked; a logger registered twice gets every entry twice.
                this.loggers.Add(logger);
            }
        }

        /// <summary>
        /// Unregisters a (previously registed) logger with the system 
        /// </summary>
        /// <param name="logger">The logger.</param>
        public void UnregisterLogger(ILogger logger)
        {
            lock (this.loggersLock)
            {
                // Removes only the first matching instance and does not dispose it; the caller
                // keeps ownership.
                this.loggers.Remove(logger);
            }
        }

        /// <summary>
        /// Turn the info logging on.  Info logs are on by default it is up to the consumer to turn off if not required.
        /// </summary>
        public void TurnInfoLoggingOn()
        {
            this.ignoreInfoMessages = false;
        }

        /// <summary>
        /// Allows the turning off of info logging.
        /// INFO (or NOTICE) logs should be turned off  by default but left available for internal debugging.
        /// </summary>
        public void TurnInfoLoggingOff()
        {
            this.ignoreInfoMessages = true;
        }

        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="threadId">The thread identifier.</param>
        public void LogMessage(string message, string threadId)
        {
            if (!this.ignoreInfoMessages)
            {
                // Iterates a snapshot, so registering or unregistering from another thread cannot
                // break the loop.
                foreach (var logger in this.GetLoggersThreadSafe())
                {
                    logger.LogMessage(message, threadId);
                }
            }
        }

        /// <summary>
        /// Log the message to the log file.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        public void LogMessage(string message)
        {
            if (!this.ignoreInfoMessages)
            {
                foreach (var logger in this.GetLoggersThreadSafe())
                {
                    logger.LogMessage(message);
                }
            }
        }

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="error">The error which caused the exception.</param>
        /// <param name="extraInfo">extra key value info to log about the error.</param>
        public void LogError(string error,System.Collections.Generic.Dictionary<string,string> extraInfo = null)
        {
            foreach (var logger in this.GetLoggersThreadSafe())
            {
                // Each logger is written to and flushed in turn; an exception other than
                // IOException from one logger stops the loggers after it.
                logger.LogError(error,extraInfo);

                // this is thrown away for performance sake.  Flushing is controlled by timer or file size.
                try
                {
                    logger.Flush();
                }
                catch (IOException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Log an exception to the log file.
        /// </summary>
        /// <param name="exception">The exception to be logged.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="extraInfo">extra key value info to log about the exception.</param>
        /// <param name="attachments">filenames to attach to the notification.</param>
        /// <param name="unhandled">if set to <c>true</c> [unhandled].</param>
        public void LogException(System.Exception exception, string caller = null, System.Collections.Generic.Dictionary<string, string> extraInfo = null,System.Collections.Generic.IReadOnlyList<string> attachments = null,  bool unhandled = false)
        {
            foreach (var logger in this.GetLoggersThreadSafe())
            {
                logger.LogException(exception,caller, extraInfo,attachments, unhandled);

                // this is thrown away for performance sake.  Flushing is controlled by timer or file size.
                try
                {
                    logger.Flush();
                }
                catch (IOException )
                {
                }
            }
        }

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="extraInfo">extra key value info to log.</param>
        public void LogException(string error,System.Exception exception,System.Collections.Generic.Dictionary<string,string> extraInfo = null)
        {
            foreach (var logger in this.GetLoggersThreadSafe())
            {
                // No flush here; these entries wait for the timer thread.
                logger.LogError(error, null);
                logger.LogException(exception, null, extraInfo);
            }
        }

        /// <summary>
        /// Maintains the flushing of logs
        /// </summary>
        private void MaintainBuffers()
        {
            if (this.flushMessageBuffersPeriod > 0)
            {
                this.maintainBuffersThread = new Thread(() =>
                {
                    while (!this.IsDisposed)
                    {
                        // Each logger is flushed on its own, so an IOException from one does not
                        // skip the others.
                        foreach (var logger in this.GetLoggersThreadSafe())
                        {
                            try
                            {
                                logger.Flush();
                            }
                            catch (IOException )
                            {
                            }
                        }
                        // Sleeping in one-second steps keeps Dispose responsive, as in LogManager.
                        for (var i = 0; i < this.flushMessageBuffersPeriod && !this.IsDisposed; i++)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }) { IsBackground = true };

                this.maintainBuffersThread.Start();
            }
        }

        /// <summary>
        /// Maintains the logs.
        /// </summary>
        private void MaintainLogs()
        {
            if (this.performCleanupPeriodMinutes > 0)
            {
                this.maintainLogsThread = new Thread(
                    () =>
                    {
                        while (!this.IsDisposed)
                        {
                            foreach (var logger in this.GetLoggersThreadSafe())
                            {
                                logger.PerformCleanup();
                            }

                            // we want to excute every X minutes if the client runs for that loong - probably not, but hey.
                            var sleepTimeInSeconds = this.performCleanupPeriodMinutes*60;
                            for (var i = 0; i < sleepTimeInSeconds && !this.IsDisposed; i++)
                            {
                                Thread.Sleep(1000);
                            }
                        }
                    })
                {
                    IsBackground =true,
                };

                this.maintainLogsThread.Start();
            }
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
            // Set first so the workers stop starting new work while the loggers are disposed.
            this.IsDisposed = true;
            foreach (var logger in this.GetLoggersThreadSafe())
            {
                try
                {
                    // A failing logger is ignored so every other logger still gets disposed.
                    logger.Dispose();
                }
                catch (Exception)
                {
                }
            }

            // Waits without a timeout for both workers to notice IsDisposed.
            while (this.maintainBuffersThread != null && this.maintainBuffersThread.IsAlive)
            {
                Thread.Sleep(0);
            }

            while (this.maintainLogsThread != null && this.maintainLogsThread.IsAlive)
            {
                Thread.Sleep(0);
            }
        }
        #endregion
        #region Private Methods

        private ReadOnlyCollection<ILogger> GetLoggersThreadSafe()
        {
            lock (loggersLock)
            {
                // A new list per call gives callers a snapshot that later registration changes do
                // not alter.
                return new List<ILogger>(this.loggers).AsReadOnly();
            }
        }
        #endregion
    }
}
