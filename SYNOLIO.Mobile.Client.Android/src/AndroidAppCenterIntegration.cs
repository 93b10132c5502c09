/*
 * Starts App Center with analytics and crash reporting, and attaches diagnostic context to crash
 * reports. StartAppCenter registers an attachment callback, starts the SDK, sets the user id and
 * then has the logger switch crash reporting on. The attachment text combines the contents of
 * application.config with the endpoint, user and device id from the shared configuration.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SYNOLIO.Mobile.Client.Android.Log;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// The android specific AppCenter Integration. This class isn't completely android specific, the implementation
    /// should be similar for iOS, meaning another iOS implementation could with minor changes derive from this.
    /// </summary>
    public class AndroidAppCenterIntegration : AppCenterIntegration
    {

        protected override void StartAppCenter(string appSecret)
        {

            // The callback is registered before AppCenter.Start so it is already in place when
            // reports are sent at startup; each report gets one text attachment named config.txt.
            Crashes.GetErrorAttachments = (report) =>
            {
                string config = GetApplicationConfig();

                return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(config + "\n\nEndpoint: " +
                    ApplicationManager.Instance.GetConfiguration().ServerAddress + " User: " + ApplicationManager.Instance.GetConfiguration().UserName + " Device Id: " + ApplicationManager.Instance.GetConfiguration().DeviceId, "config.txt") };
            };

            AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));

            // The user id is the server address, a colon, then the user name, the same form as the
            // UserId property the logger adds to errors.
            AppCenter.SetUserId(ApplicationManager.Instance.GetConfiguration().ServerAddress + ":"
                + ApplicationManager.Instance.GetConfiguration().UserName);
            
            

            AndroidAppCenterLogger.EnableAppCenterErrorReporting();
        }

        protected override void SetAppCenterLogLevel(ConfigurationLogLevel configuredAppCenterLogLevel)
        {
            AppCenter.LogLevel = configuredAppCenterLogLevel;
        }

        public string GetApplicationConfig()
        {
            try
            {
                // The file sits in the app's external files folder "mobile"; if that folder is
                // unavailable or reading fails, the exception is swallowed and the fallback text
                // below is returned instead.
                string mobileDataDir = global::Android.App.Application.Context.GetExternalFilesDir(("mobile")).Path;

                if (System.IO.Directory.Exists(mobileDataDir))
                {
                    string applicationConfig = System.IO.Path.Combine(mobileDataDir, "application.config");

                    if (System.IO.File.Exists(applicationConfig))
                    {
                        return System.IO.File.ReadAllText(applicationConfig);
                    }
                }
            } catch { }

            return "Could not find application.config";
        }
    }
}
