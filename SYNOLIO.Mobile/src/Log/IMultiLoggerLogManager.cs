/*
 * Extends the log manager contract with a set of loggers that can be added, removed and listed at
 * runtime.
 */
namespace SYNOLIO.Mobile.Log
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Interface of funcoinatlity for MultiLoggerLogManager.
    /// </summary>
    public interface IMultiLoggerLogManager : ILogManager
    {
        ReadOnlyCollection<ILogger> GetRegisteredLoggers();

        void RegisterLogger(ILogger logger);

        void UnregisterLogger(ILogger logger);
    }
}
