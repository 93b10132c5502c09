/*
 * Shows the crash report screen and offers two ways out. The first button backs up app data to the
 * cloud service and then clears the stored crash report. The second button clears the report and
 * ends the whole process. The backup reads the server address through ServiceAddress, which loads
 * the configuration file from the working directory once and caches the address. While a backup
 * runs, loadingProgress is non-null, which blocks a second tap.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.DeviceInformation;
using SYNOLIO.Mobile.Client.Persistance;
using AndroidX.AppCompat.App;
using System;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Activity(Exported = true)]
    public class ErrorReportView : AppCompatActivity
    {
        private ProgressDialog loadingProgress;

        private IAppStorageAccess appStorageAccess;
        private IUserService userService;
        private ICrashReportService crashReportService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.crash_report_view);

            appStorageAccess = new AppStorageAccess();
            userService = new UserService();
            crashReportService = new CrashReportService(appStorageAccess, userService);


            // The crash report is cleared after the finally block. So it is cleared whether the
            // backup succeeded, failed or was skipped for a missing address.
            FindViewById<Button>(Resource.Id.ClearCrashButton).Click += async (s, e) =>
            {
                // A non-null dialog means a backup is already in progress, so a repeated tap
                // returns without starting another one.
                if (loadingProgress != null)
                {
                    return;
                }
                try
                {
                    loadingProgress = new ProgressDialog(this, Resource.Style.WarehouseThemeDialog);
                    loadingProgress.SetTitle(string.Empty);
                    loadingProgress.SetMessage(Resources.GetString(Resource.String.backing_up_data));
                    loadingProgress.SetCancelable(false);
                    loadingProgress.Show();
                    var serverAddress = GarvoTraConfigurationCollection.Instance.ServerAddress;
                    // ServiceAddress yields null when the configuration cannot be loaded, so that
                    // case ends here with an error toast and no backup attempt.
                    if (string.IsNullOrEmpty(ServiceAddress))
                    {
                        new Toaster().ShowToast(strings.InvalidServiceAddress, IToastDuration.Long, IToastType.Error);
                    }
                    else
                    {
                        var cloudBackupService = new CloudBackupService(new DeviceService(new SYNOLIO.Mobile.Client.Android.Request.Connectivity.ConnectivityService(), this, appStorageAccess), appStorageAccess, ServiceAddress, new HttpClientImplementation(), new UserService());
                        await cloudBackupService.Backup();
                        new Toaster().ShowToast(strings.BackupSuccessful, IToastDuration.Long, IToastType.Success);
                    }
                }
                catch (TimeoutException)
                {
                    new Toaster().ShowToast(strings.NoInternetMessage, IToastDuration.Long, IToastType.Error);
                }
                catch (System.Exception)
                {
                    new Toaster().ShowToast(strings.BackupFailed, IToastDuration.Long, IToastType.Error);
                }
                finally
                {
                    // Setting the field back to null releases the guard at the top of the handler
                    // so the button works again.
                    loadingProgress?.Hide();
                    loadingProgress = null;
                }

                crashReportService.Clear();
            };

            // Closing clears the report, then finishes the activity and kills the current process,
            // so the app does not carry on.
            FindViewById<Button>(Resource.Id.CloseCrashButton).Click += (s, e) =>
            {
                crashReportService.Clear();
                this.Finish();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            };
        }

        /// <summary>
        /// Returns the full text of the bundled application.config asset. ServiceAddress hands this
        /// method to the configuration helper as its template content source.
        /// </summary>
        public string GetConfigurationTemplate()
        {
            using (Stream s = global::Android.App.Application.Context.Assets.Open("application.config"))
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Cached address. It stays null until a load succeeds, so every read retries the load
        /// after a failure or an empty result.
        /// </summary>
        private string serviceAddress;

        private string ServiceAddress
        {
            get
            {
                // Any exception while loading is written to the console and swallowed. The getter
                // then returns the cached value, possibly null, instead of throwing into the click
                // handler.
                try
                {
                    if (string.IsNullOrEmpty(serviceAddress))
                    {
                        var configurationHelper = new SettingConfigurationHelper();
                        configurationHelper.ConfigurationCollection = GarvoTraConfigurationCollection.Instance;
                        configurationHelper.TemplateContentFactory = GetConfigurationTemplate;
                        // The configuration file is read from the app's working directory, under
                        // the same name as the bundled asset.
                        configurationHelper.ConfigurationFilePath = System.IO.Path.Combine(appStorageAccess.WorkingDirectoryPath, "application.config");
                        configurationHelper.Load();
                        // The address is read back from the shared configuration collection
                        // singleton after Load and Initialise have run on it.
                        configurationHelper.Initialise();
                        serviceAddress = configurationHelper.ConfigurationCollection.ServerAddress;
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine($"#BackupIssue: {ex}");
                }

                return serviceAddress;
            }
        }
    }
}
