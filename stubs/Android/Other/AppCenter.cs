// Stand-in of Microsoft.AppCenter (AppCenter, Analytics, Crashes): nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }

        public static void SetUserId(string userId) { }

        // The binding's type is LogLevel; the caller assigns its own log-level enum, so any enum is taken.
        public static Enum LogLevel { get; set; }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public static class Crashes
    {
        private static bool enabled = true;

        /// <summary>
        /// Only stored: nothing calls it here, whereas the SDK invokes it to attach logs when it
        /// sends a crash report.
        /// </summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) { }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);

        public static Task SetEnabledAsync(bool value)
        {
            enabled = value;
            return Task.CompletedTask;
        }
    }
}
