namespace SYNOLIO.Mobile.Log
{
    using System.IO;
    using System.Threading;
    using System;
    
    /// <summary>
    /// Log Manager is a class for logging to file.
    /// </summary>
    public class LogManager : ILogManager, IDisposable
    {
        #region Private Member Variables

        /// <summary>
        /// the current logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Number of seconds between flushes; zero or less means no flush thread is started.
        /// </summary>
        private readonly int flushMessageBuffersPeriod;
        /// <summary>
        /// Minutes between cleanups; zero or less means no cleanup thread is started.
        /// </summary>
        private readonly int performCleanupPeriodMinutes;
        /// <summary>
        /// Starts false, so info messages are logged until TurnInfoLoggingOff is called.
        /// </summary>
        private bool ignoreInfoMessages;
        private Thread maintainBuffersThread;

        private Thread maintainLogsThread;

        #endregion

        #region Constructors - Public

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogManager"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="flushMessageBuffersPeriod">The flush message buffers period.</param>
        /// <param name="performCleanupPeriodMinutes">The perform cleanup period minutes.</param>
        public LogManager(ILogger logger, int flushMessageBuffersPeriod, int performCleanupPeriodMinutes)
        {
            this.logger = logger;
            this.flushMessageBuffersPeriod = flushMessageBuffersPeriod;
            this.performCleanupPeriodMinutes = performCleanupPeriodMinutes;

            // Cleanup runs once on the caller's thread before the background threads start, so old
            // files are dealt with even when periodic cleanup is disabled.
            logger.PerformCleanup(); // so we don't over power the client if....client is being a ballache.

            this.MaintainBuffers();
            this.MaintainLogs();
        }

        #endregion


        #region Public Methods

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
            // Only info messages are filtered; errors and exceptions are always passed on.
            if (!this.ignoreInfoMessages)
            {
                this.logger.LogMessage(message, threadId);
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
                this.logger.LogMessage(message);
            }
        }

        /// <summary>
        /// Log an error to the log file.
        /// </summary>
        /// <param name="error">The error which caused the exception.</param>
        /// <param name="extraInfo">extra key value info to log about the error.</param>
        public void LogError(string error, System.Collections.Generic.Dictionary<string, string> extraInfo = null)
        {
            this.logger.LogError(error, extraInfo);

            // this is thrown away for performance sake.  Flushing is controlled by timer or file size.
            try
            {
                // Errors are flushed at once so they survive a crash; a failed flush is only
                // written to the console, not rethrown.
                this.logger.Flush();
            }
            catch (IOException ex)
            {
                Console.WriteLine(ex.Message);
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
        public void LogException(System.Exception exception, string caller = null, System.Collections.Generic.Dictionary<string, string> extraInfo = null, System.Collections.Generic.IReadOnlyList<string> attachments = null, bool unhandled = false)
        {
            this.logger.LogException(exception, caller, extraInfo, attachments, unhandled);
            // this is thrown away for performance sake.  Flushing is controlled by timer or file size.
            try
            {
                this.logger.Flush();
            }
            catch (IOException )
            {
            }
        }

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="extraInfo">extra key value info to log.</param>
        public void LogException(string error, System.Exception exception, System.Collections.Generic.Dictionary<string, string> extraInfo = null)
        {
            // This overload does not flush; the entries wait for the timer.
            this.logger.LogError(error);
            this.logger.LogException(exception, extraInfo:extraInfo);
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
                    // IsDisposed is the only stop signal, and it is checked between flushes and on
                    // each one-second step of the sleep.
                    while (!this.IsDisposed)
                    {
                        try
                        {
                            this.logger.Flush();
                        }
                        catch (IOException )
                        {
                        }
                        // The sleep is split into one-second steps, so Dispose waits at most about
                        // a second for this thread to exit.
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
                            this.logger.PerformCleanup();

                            // we want to excute every X minutes if the client runs for that loong - probably not, but hey.
                            var sleepTimeInSeconds = this.performCleanupPeriodMinutes*60;
                            for (var i = 0; i < sleepTimeInSeconds && !this.IsDisposed; i++)
                            {
                                Thread.Sleep(1000);
                            }
                        }
                    })
                {
                    // Background threads do not keep the process alive if Dispose is never called.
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
            // The flag is set before the logger is disposed, so both loops stop starting new work;
            // a flush or cleanup already running can still reach the disposed logger.
            this.IsDisposed = true;
            this.logger.Dispose();

            // Spin-waits with no timeout until each worker sees the flag; this is usually within
            // about one second of sleep.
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
    }
}
