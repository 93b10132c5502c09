using SYNOLIO.Mobile.Log;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public abstract partial class GarvoTraBootstrapper
    {
        /// <summary>
        /// Writes the client log and the UI event log to their files in the active working
        /// directory. Loggers such as the OpenTelemetry one are registered on the client log later.
        /// </summary>
        private void SetupLogManager()
        {
            LogManager?.Dispose();
            UiEventLogManager?.Dispose();

            LogManager = new MultiLoggerLogManager(new ILogger[] { new TextFileLogger(Path.Combine(_activeWorkingDirectory, ClientLogFileName), MaxLogFileKB, TruncateLogFileKB) }, FlushMessageBufferSeconds, PerformMessageCleanupMinutes);
            UiEventLogManager = new LogManager(new TextFileLogger(Path.Combine(_activeWorkingDirectory, UiEventLogFileName), MaxLogFileKB, TruncateLogFileKB), FlushMessageBufferSeconds, PerformMessageCleanupMinutes);
        }

        /// <summary>
        /// Platforms register their OpenTelemetry logger on the client log manager here.
        /// </summary>
        protected virtual void SetupOpenTelementry()
        {
            WriteLog($"OpenTelemetry endpoint: '{GarvoTraConfigurationCollection.Instance.OpenTelemetryEndpoint}'.");
        }
    }
}
