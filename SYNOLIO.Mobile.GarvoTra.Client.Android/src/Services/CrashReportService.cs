/*
 * Keeps one crash report as JSON in persistent storage. Each stored crash or ANR is added to the
 * report read back from the file, stamped with the current time and the logged-in user, and the
 * whole report is written again. StoreCrash and Clear share one lock, while reads don't take it.
 * Any read failure gives null, so a missing file and an unreadable one look the same to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client.Persistance;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class CrashReportService : ICrashReportService
    {
        private readonly IAppStorageAccess storageAccess;
        private readonly IUserService userService;
        private readonly object fileLock = new object();
        private const string CrashReportFileName = "lastCrashReport.txt";
        private const string UiEventLogFileName = "uieventlog.txt";
        private const int MaxReportCount = 3;

        private string CrashReportFilePath => Path.Combine(storageAccess.PersistentStoragePath, CrashReportFileName);

        public CrashReportService(IAppStorageAccess storageAccess, IUserService userService)
        {
            this.storageAccess = storageAccess;
            this.userService = userService;
        }

        public void Clear()
        {
            lock (fileLock)
            {
                FileUtils.SafeDelete(CrashReportFilePath);
            }
        }

        public Task<CrashReport> LoadCrashReportAsync()
        {
            // Runs the read on the thread pool without taking fileLock.
            return Task.Run(() => GetCrashReport());
        }

        public void StoreAnr(Exception ex)
        {
            // The ANR error is no serializable exception, so it is stored as one that reads back.
            StoreCrash(new Exception(ex.ToString()));
        }

        public void StoreCrash(Exception ex)
        {
            lock (fileLock)
            {
            // If the file is missing or can't be parsed, a new report starts and earlier
            // exceptions are lost.
            var crashReport = GetCrashReport() ?? new CrashReport();
            crashReport.LastReportDate = DateTime.Now;
            crashReport.User = userService.LoggedInUser;
            crashReport.Exceptions.Add(ex);
            try
            {
                File.WriteAllText(CrashReportFilePath, JsonConvert.SerializeObject(crashReport));
            }
            catch
            {
                // Received a crash while processing a previous crash, so just silently die and do nothing.
            }
            }
        }

        /// <summary>
        /// The UI events are the last lines of the UI event log in the working directory.
        /// </summary>
        public string GetLastUiEvents(int count = 50)
        {
            // Reads from the working directory, not the persistent storage that holds the crash
            // report.
            var path = Path.Combine(storageAccess.WorkingDirectoryPath, UiEventLogFileName);
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            return string.Join(Environment.NewLine, File.ReadLines(path).TakeLast(count));
        }

        public CrashReport GetCrashReport()
        {
            try
            {
                if (File.Exists(CrashReportFilePath))
                {
                    return JsonConvert.DeserializeObject<CrashReport>(File.ReadAllText(CrashReportFilePath));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        public bool HasCriticalCrash()
        {
            // A missing report gives null, which is not equal to 3, so false; only a count of
            // exactly 3 returns true.
            return GetCrashReport()?.ReportCount == MaxReportCount;
        }
    }
}
