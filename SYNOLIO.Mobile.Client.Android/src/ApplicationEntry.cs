/*
 * An Android application class that sets up process-wide networking and lifecycle tracking in
 * OnCreate, then prepares the app's core services when InitialiseAppManager is called. OnCreate
 * adds a server certificate check, registers compressed HTTP request creation, registers this
 * object for activity lifecycle callbacks and stores the static AppContext. InitialiseAppManager
 * deletes downloaded APKs named after the package, gets the bootstrapper from the subclass,
 * initialises ApplicationManager, removes tiny photo files, drops old user tables from the SQLite
 * database, and subscribes data and exception handlers. The cached bootstrapper field, the static
 * AppContext and the static activity counter are shared across these steps.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SYNOLIO.Mobile.Client.Sync.Handler;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Abstract because only a subclass supplies the bootstrapper, which every logging and
    /// initialisation path here depends on.
    /// </summary>
    public abstract class ApplicationEntry : global::Android.App.Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Every outbound-error notification is posted with this one id, so a newer one replaces
        /// the one already shown.
        /// </summary>
        public const int ApplicationEntry_AppDataNewOutboundError_NotificationId = 10000;
        private static global::Android.Content.Context _appcontext;
        /// <summary>
        /// Static, so it is shared by all instances; IsAppAlive reads it.
        /// </summary>
        private static int noOfActivities = 0;

        private IApplicationBootstrapper bootstrapper;
        protected abstract IApplicationBootstrapper GetApplicationBootstrapper();

        public static global::Android.Content.Context AppContext
        {
            get { return _appcontext; }
            private set { _appcontext = value; }
        }

        //
        // handle raising our startup command into a Java constructor with parameter (used by the Android OS)
        // this critical method saves us from having to implement the multiple Java constructor methods to support
        // newer versions of android
        //
        protected ApplicationEntry(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            // Appended with +=, this delegate accepts a server certificate only when
            // SslPolicyErrors is None.
            ServicePointManager.ServerCertificateValidationCallback += delegate (object o, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                return errors == SslPolicyErrors.None;
            };

            CompressionEnabledHttpRequestCreator.RegisterWithDefaultPrefixes();

            // register for lifecycle events
            RegisterActivityLifecycleCallbacks(this);
            base.OnCreate();
            // Set after base.OnCreate; the outbound-error notification handler reads AppContext,
            // so it relies on this having run.
            AppContext = this;
        }

        /// <summary>
        /// Initialises the app manager in a crash/initialisation safe manner
        /// </summary>
        public void InitialiseAppManager()
        {
            //Always delete any old APKs we might have hanging around
            DeleteAPKs();

            // Cached in a field so ReInitialiseAppManagerIfNeeded can reuse it instead of running
            // the whole setup again.
            bootstrapper = GetApplicationBootstrapper();
            ApplicationManager.Initialise(bootstrapper);

            // Must follow Initialise, because the cleanup returns at once while ApplicationManager
            // is not initialised.
            CleanupEmptyPhotoPlaceholders();

            // The database file is "SYNOLIO.db" under the backup provider's persistent storage
            // path; the using block disposes the access object after the commit.
            using (var sqlDb = new Persistance.SQLiteStorage(System.IO.Path.Combine(bootstrapper.BackupProvider.InternalAppStorage.PersistentStoragePath, "SYNOLIO.db")).GetDbAccess())
            {
                // Passes the current application version; the following Commit makes the deletion
                // persist.
                sqlDb.DeleteOldUserTables(ApplicationManager.Instance.ApplicationVersion);
                sqlDb.Commit();
            }

            ApplicationManager.Any_AppDataRefreshed += (sender, e) =>
            {
                // After a data refresh, already-sent queue entries are cleared and a collection is
                // forced.
                bootstrapper.SyncManager.ClearSentQueues();
                GC.Collect();
            };

            ApplicationManager.Any_AppDataNewOutboundError += ApplicationManager_AppDataNewOutboundError;

            // Global exception handler
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                LogException(args.Exception);
            };

            // Catch exceptions from non-UI threads as backup
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // Unobserved task exceptions are logged with unhandled set to false, unlike the other
            // handlers.
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }
        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogException(e.Exception, unhandled: false);
        }

        /// <summary>
        /// With no cached bootstrapper it runs the full InitialiseAppManager. Otherwise it only
        /// re-initialises ApplicationManager, so the event handlers are not subscribed a second
        /// time and the cleanup steps are not repeated.
        /// </summary>
        public void ReInitialiseAppManagerIfNeeded()
        {
            if (!ApplicationManager.IsInitialised)
            {
                if (bootstrapper == null)
                {
                    InitialiseAppManager();
                }
                else
                {
                    ApplicationManager.Initialise(bootstrapper);
                }
            }
        }

        private void DeleteAPKs()
        {
            try
            {
                var androidAppPackageName = global::Android.App.Application.Context.PackageName;

                var downloadDirectory = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                if (System.IO.Directory.Exists(downloadDirectory))
                {
                    var androidDownloadAppsDirectoryInfo = new System.IO.DirectoryInfo(downloadDirectory);
                    // The pattern wraps the package name in wildcards, so any .apk in Downloads
                    // whose name contains the package name is deleted.
                    foreach (var file in androidDownloadAppsDirectoryInfo.EnumerateFiles(string.Format("*{0}*.apk", androidAppPackageName)))
                    {
                        file.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is written only to the console and swallowed, so startup continues.
                System.Console.WriteLine(string.Format("Exception thrown trying to delete old APKs. Exception message: {0}", e.Message));
            }
        }

        void ApplicationManager_AppDataNewOutboundError(object sender, EntityEventArgs e)
        {
            // Uses the static AppContext rather than the instance.
            var builder = new Notification.Builder(AppContext);
            //Error notification title
            var appName = AppContext.Resources.GetString(Resource.String.ApplicationName);
            var title = string.Format(AppContext.Resources.GetString(Resource.String.NewOutboundErrorTitle),
                                         appName);
            builder.SetContentTitle(title);

            //Error notification message
            var entityName = e.Entity.GetType().Name;
            var message = string.Format(AppContext.Resources.GetString(Resource.String.NewOutboundErrorMessage),
                                        entityName);
            builder.SetContentText(message);

            //Error notification icon
            builder.SetSmallIcon(global::Android.Resource.Drawable.IcDialogAlert);

            //Error notification priority
            builder.SetPriority((int)NotificationPriority.High);

            //Error notification long message
            builder.SetStyle(new Notification.BigTextStyle().BigText(message));

            var notification = builder.Build();

            // Posts under the fixed notification id, replacing any earlier outbound-error
            // notification.
            NotificationManager notificationManager = AppContext.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(ApplicationEntry_AppDataNewOutboundError_NotificationId, notification);
        }

        /// <summary>
        /// Virtual, so a subclass can replace it. It logs the exception as unhandled, then rethrows
        /// the same object so the default crash handling still happens.
        /// </summary>
        protected virtual void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                LogException(ex, unhandled: true);
            }

            // Rethrow and let Android/Xamarin handle it (default behavior)
            throw (Exception)e.ExceptionObject;
        }
        /// <summary>
        /// Asks the subclass for a bootstrapper on each call rather than using the cached field; it
        /// logs nothing if that bootstrapper or the exception is null.
        /// </summary>
        private void LogException(Exception exception, bool unhandled = true)
        {
            var bootstrapper = GetApplicationBootstrapper();
            if (bootstrapper != null && exception != null)
            {
                bootstrapper.LogManager.LogException(
                    exception: exception,
                    title: null,
                    extendedData: null,
                    actionStack: null,
                    unhandled: unhandled
                );
            }
        }

        protected bool IsAppAlive()
        {
            // True while the counter is above zero.
            return noOfActivities > 0;
        }

        /// <summary>
        /// Creation adds to the counter, and start adds again; stop and destroy each subtract one.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            AddActivity();
        }

        public void OnActivityDestroyed(Activity activity)
        {
            RemoveActivity();
        }

        /// <summary>
        /// Pause, resume and state saving leave the counter unchanged.
        /// </summary>
        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            AddActivity();
        }

        public void OnActivityStopped(Activity activity)
        {
            RemoveActivity();
        }

        private void AddActivity()
        {
            noOfActivities++;
        }

        private void RemoveActivity()
        {
            noOfActivities--;
        }

        /// <summary>
        /// Deletes empty placeholder photo files (100 bytes or less) from the app data directory.
        /// </summary>
        private void CleanupEmptyPhotoPlaceholders()
        {
            try
            {
                if (!ApplicationManager.IsInitialised)
                {
                    // Returns quietly, because the data directory comes from ApplicationManager.
                    return;
                }

                string appDataDirectory;
                try
                {
                    appDataDirectory = ApplicationManager.Instance.GetFileDataDirectory();
                }
                catch (Exception ex)
                {
                    // If the directory can't be obtained, the error is logged and cleanup is
                    // abandoned.
                    LogException(ex);
                    return;
                }

                if (string.IsNullOrEmpty(appDataDirectory) || !System.IO.Directory.Exists(appDataDirectory))
                {
                    return;
                }

                // Search for all photo files in app data directory
                var photoPlaceholderFiles = System.IO.Directory.GetFiles(appDataDirectory, "Photo_*.jpg", System.IO.SearchOption.AllDirectories);

                foreach (var photo in photoPlaceholderFiles)
                {
                    try
                    {
                        var fileInfo = new System.IO.FileInfo(photo);

                        // The limit is inclusive: a 100-byte file is deleted and a 101-byte file
                        // is kept.
                        if (fileInfo.Length <= 100)
                        {
                            System.IO.File.Delete(photo);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The per-file catch lets one failed delete be logged without stopping the
                        // remaining files.
                        LogException(ex);
                    }
                }
            }
            catch (Exception e)
            {
                // Covers failures outside the per-file loop, such as GetFiles throwing.
                LogException(e);
            }
        }
    }
}
