using System;
using System.Collections.Generic;
using System.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client.Persistance;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    /// <summary>
    /// ReportCount is derived from the stored exceptions, so it is never serialized separately and
    /// cannot disagree with the list.
    /// </summary>
    public class CrashReport
    {
        public List<Exception> Exceptions { get; set; } = new List<Exception>();
        public DateTime LastReportDate { get; set; }
        public int ReportCount => Exceptions.Count;
    }

    public class CrashReportService
    {
        private readonly IAppStorageAccess storageAccess;
        private const string CrashReportFileName = "lastCrashReport.txt";
        private const int MaxReportCount = 3;

        private string CrashReportFilePath => Path.Combine(storageAccess.PersistentStoragePath, CrashReportFileName);

        public CrashReportService(IAppStorageAccess storageAccess)
        {
            this.storageAccess = storageAccess;
        }

        public void Clear()
        {
            FileUtils.SafeDelete(CrashReportFilePath);
        }

        public void StoreCrash(Exception ex)
        {
            // Appends to the existing report so the count grows across app launches; an unreadable
            // or missing file starts a fresh report.
            var crashReport = GetCrashReport() ?? new CrashReport();
            crashReport.LastReportDate = DateTime.Now;
            crashReport.Exceptions.Add(ex);
            try
            {
                // Every crash rewrites the whole file, keeping all stored exceptions rather than
                // only the newest.
                File.WriteAllText(CrashReportFilePath, JsonConvert.SerializeObject(crashReport));
            }
            catch
            {
                // Received a crash while processing a previous crash, so just silently die and do nothing.
            }
        }

        public CrashReport GetCrashReport()
        {
            try
            {
                if (File.Exists(CrashReportFilePath))
                {
                    // A corrupt or unreadable file yields null through the catch below, which the
                    // caller treats the same as no report.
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
            // Reports a critical crash only when exactly MaxReportCount crashes are stored; a
            // fourth crash makes the count 4 and this returns false again.
            return GetCrashReport()?.ReportCount == MaxReportCount;
        }
    }
}
