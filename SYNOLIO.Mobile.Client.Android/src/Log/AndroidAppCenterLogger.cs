/*
 * Sends events and exceptions to App Center, adding customer host, device, user and user id
 * properties to tracked errors. UpdateServerUrl stores the host in a static field that the
 * instance methods and static TryLogException share; until it is set, no Customer property is
 * added.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SYNOLIO.Mobile.Client.Android.Log
{
    public class AndroidAppCenterLogger : SYNOLIO.Mobile.Client.Log.AppCenterLogger
    {
        private static string baseUrl;

        public void UpdateServerUrl(string serverAddress)
        {
            // Keeps only the host, dropping scheme, port and path; an empty address clears it, and
            // an address that is not an absolute URI makes the Uri constructor throw.
            baseUrl = !string.IsNullOrEmpty(serverAddress) ? new Uri(serverAddress).Host : string.Empty;
        }

        protected override void TrackEvent(string eventName, IDictionary<string, string?>? properties = null)
        {
            Analytics.TrackEvent(eventName, properties);
        }

        protected override void TrackError(Exception exception, Dictionary<string, string?>? properties = null, IReadOnlyList<string>? attachments = null)
        {
            if (exception == null)
            {
                return;
            }

            // Each attachment text gets a random file name: a GUID as 32 hex digits without
            // hyphens.
            var appCenterAttachments = attachments?.Select(p => ErrorAttachmentLog.AttachmentWithText(p, Guid.NewGuid().ToString("N")))
                .ToArray();

            Crashes.TrackError(exception, EnrichProperties(properties)!, appCenterAttachments);
        }

        /// <summary>
        /// This does MSAppCenter specific logging for exceptions. Note that this method is placed here specially so that
        /// other parts of the xamarin android application can use this without using AppCenterLogger.
        /// </summary>
        public static bool TryLogException(Exception ex, Dictionary<string, string?>? properties = null)
        {
            // Any exception from enriching or tracking is swallowed and reported as false.
            try
            {
                Crashes.TrackError(ex, EnrichProperties(properties), Array.Empty<ErrorAttachmentLog>());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void EnableAppCenterErrorReporting()
        {
            // Blocks on the async result, and sets Crashes enabled only when it is currently
            // disabled.
            var enabled = Crashes.IsEnabledAsync();

            if (enabled.Result == false)
            {
                Crashes.SetEnabledAsync(true);
            }
        }

        public new static Dictionary<string, string?>? EnrichProperties(Dictionary<string, string?>? properties)
        {
            // A caller's dictionary is changed in place, and the keys set below overwrite caller
            // entries with the same names.
            if (properties == null) { properties = new Dictionary<string, string?> { }; }

            if (!string.IsNullOrEmpty(baseUrl))
            {
                properties["Customer"] = baseUrl;
            }

            properties["DeviceId"] = ApplicationManager.Instance.GetConfiguration().DeviceId;
            properties["User"] = ApplicationManager.Instance.GetConfiguration().UserName;
            properties["UserId"] = ApplicationManager.Instance.GetConfiguration().ServerAddress + ":" + ApplicationManager.Instance.GetConfiguration().UserName;

            return SYNOLIO.Mobile.Client.Log.AppCenterLogger.EnrichProperties(properties);
        }
    }
}
