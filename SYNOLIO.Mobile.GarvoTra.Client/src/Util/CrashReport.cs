/*
 * Collects exceptions with the last report date and a user; ReportCount is simply the length of
 * the exception list.
 */
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class CrashReport
    {
        public List<Exception> Exceptions { get; set; } = new List<Exception>();
        public DateTime LastReportDate { get; set; }
        public int ReportCount => Exceptions.Count;
        public string User { get; set; }
    }
}
