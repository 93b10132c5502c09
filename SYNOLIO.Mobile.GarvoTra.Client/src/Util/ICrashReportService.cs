using System;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    /// <summary>
    /// Provides a service for handling crash reports (ex: persisting, loading and cleanup)
    /// </summary>
    public interface ICrashReportService
    {
        /// <summary>
        /// Clears any stored crash reports in a thread safe manor
        /// </summary>
        void Clear();

        /// <summary>
        /// Loads the last (if available) crash report stored asynchronously
        /// </summary>
        Task<CrashReport> LoadCrashReportAsync();

        /// <summary>
        /// Stores the given ANR <see cref="Exception"/> as a crash report in a thread safe manner
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> related to the crash</param>
        void StoreAnr(Exception ex);

        /// <summary>
        /// Stores the given <see cref="Exception"/> as a crash report in a thread safe manner
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> related to the crash</param>
        void StoreCrash(Exception ex);

        /// <summary>
        /// Returns up to the last <paramref name="count"/> persisted non-technical UI events.
        /// </summary>
        string GetLastUiEvents(int count = 50);
    }
}
