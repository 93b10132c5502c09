/*
 * Keeps the app running and relaunches it when needed, as a sticky Android service. Each start
 * command replaces a repeating timer. On every tick the timer starts the package's launch activity
 * if MainApp reports that the app is not alive and auto-start is enabled. It then reloads the
 * interval and the enabled flag from GarvoTraConfigurationCollection. Each start also posts an
 * ongoing status notification and moves the service to the foreground. Binding hands callers a
 * binder that exposes this service instance, and memory-trim callbacks force garbage collections.
 */
using System.Diagnostics;
using Android.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using System.Linq;
using System.Timers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Log = global::Android.Util.Log;

    [Service(Name = "com.brirodor.garvotra.MainService", Enabled = true)]
    public class MainService : Service
    {
        private const int SERVICE_RUNNING_NOTIFICATION_ID = 10001;
        private const string NOTIFICATION_CHANNEL_ID = "1000";
        private const string NOTIFICATION_CHANNEL_NAME = "synolio_mobile_service_notification";
        private const string LogTag = "SYNOLIO.Mobile.GarvoTra.Client.Android";
        /// <summary>
        /// Holds the current timer so that a repeated start command can stop and dispose it before
        /// installing the next one, leaving one ticking timer per service instance.
        /// </summary>
        private System.Timers.Timer autoStartTimer;

        public static Intent GetIntent(Context context)
        {
            return new Intent(context, typeof(MainService));
        }

        /// <summary>
        /// Returns true when any running service belongs to this app's package, not only
        /// MainService itself.
        /// </summary>
        public static bool IsServiceRunning(Context context)
        {
            var manager = (ActivityManager)context.ApplicationContext.GetSystemService(ActivityService);
            // int.MaxValue puts no practical cap on how many running services are returned.
            var services = manager.GetRunningServices(int.MaxValue);
            var mobileServices = services.Where(s => s.Service.PackageName == context.PackageName).ToArray();
            return mobileServices.Any();
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }

        /// <summary>
        /// Sticky makes Android recreate the service after it is killed. Every start command runs
        /// Service_OnStart again, so each restart replaces the previous timer.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Warn(LogTag, "Starting up");

            Service_OnStart();

            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return new MainServiceBinder(this);
        }

        public override void OnLowMemory()
        {
            Log.Debug(LogTag, "OnLowMemory: Invoked. Invoking equivalent OnTrimMemory(TrimMemory.Complete)");
            base.OnLowMemory();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            var levelString = Enum.GetName(typeof(TrimMemory), level);
            Log.Debug(LogTag, $"OnTrimMemory: Invoked with level '{levelString}'");

            var sw = new Stopwatch();
            sw.Start();

            // RunningLow collects only generation 0; RunningCritical and every other level force a
            // full collection. The elapsed time is then logged.
            switch (level)
            {
                case TrimMemory.RunningLow:
                    GC.Collect(0);
                    break;
                case TrimMemory.RunningCritical:
                    GC.Collect();
                    break;
                default:
                    GC.Collect();
                    break;
            }

            sw.Stop();
            Log.Debug(LogTag, $"OnTrimMemory: Complete in {sw.ElapsedMilliseconds}ms");
            base.OnTrimMemory(level);
        }

        /// <summary>
        /// Creates a persistent notification for the service to tie it to the foreground at first. 
        /// (like how android itself prior to API 26 did notifications). 
        /// This also keeps the service alive. (Android itself does not kill its own services and google only 
        /// mentions this dirty hack to invoke StartForeground after the service has been created)
        /// </summary>
        private void Service_OnStart()
        {
            Log.Error(LogTag, " Service_OnStart:");

            // A local captured by the Elapsed handler, so it resets to true on every start command
            // and follows configuration only after the first tick has read it.
            var autoStartupEnabled = true;
            // The previous timer must stop before it is replaced, otherwise its handler would keep
            // relaunching the app alongside the new one.
            this.autoStartTimer?.Stop();
            this.autoStartTimer?.Dispose();
            var countdownTimer = new System.Timers.Timer();
            this.autoStartTimer = countdownTimer;
            // The first tick comes after 10 seconds; later intervals come from configuration.
            countdownTimer.Interval = 10000;
            countdownTimer.Elapsed += (s, e) =>
            {
                // This check runs before the configuration is read, so the first tick after a
                // start always uses the default enabled flag.
                if (!IsGarvoTraRunning() && autoStartupEnabled)
                {
                    var intent = this.PackageManager?.GetLaunchIntentForPackage(this.PackageName);
                    // NewTask is required to start an activity from a service context. ClearTop
                    // and ReorderToFront bring an existing instance forward instead of stacking a
                    // new one.
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ReorderToFront);
                    this.StartActivity(intent);
                }

                // The configuration is reread on every tick while its instance exists, so changes
                // apply without a restart. For example, AutoStartupTimeoutInSeconds = 30 gives 30
                // × 1000 = 30000 ms, and setting Interval on a running System.Timers.Timer
                // restarts its countdown.
                if (GarvoTraConfigurationCollection.Instance != null)
                {
                    countdownTimer.Interval = GarvoTraConfigurationCollection.Instance.AutoStartupTimeoutInSeconds * 1000;
                    autoStartupEnabled = GarvoTraConfigurationCollection.Instance.AutoStartupEnabled;
                }
            };
            // Repeats until the timer is stopped; System.Timers.Timer raises Elapsed on a
            // thread-pool thread, not the UI thread.
            countdownTimer.AutoReset = true;
            countdownTimer.Start();

            // Runs after the timer has started, and catches its own errors, so a notification
            // failure leaves auto-start running.
            updateStatusNotification();
        }

        private void updateStatusNotification()
        {
            try
            {
                // From Android 12 (API S) a PendingIntent must declare its mutability, so
                // Immutable is added there. UpdateCurrent reuses request code 0 and refreshes the
                // extras.
                var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;
                var pendingIntent = PendingIntent.GetActivity(this, 0, this.PackageManager?.GetLaunchIntentForPackage(this.PackageName), flags);
                var manager = GetSystemService(NotificationService) as NotificationManager;
                Notification notification = null;

                //Prior to android 8, you can just create a notification object that implements CreateAndShowNotification from NotificationBase
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    //if you pass android 8 above, you need a notification channel object need to have a channel associated for every unique notification
                    if (manager != null)
                    {
                        // This runs on every start; creating a channel whose ID already exists
                        // does not add a second channel.
                        var notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, this.Resources?.GetString(Resource.String.ants_online)   , NotificationImportance.Default);
                        manager.CreateNotificationChannel(notificationChannel);

                        notification = new Notification.Builder(this, NOTIFICATION_CHANNEL_ID)
                                                       .SetOngoing(true)
                                                       .SetSmallIcon(Resource.Drawable.SYNOLIO_logo_imageonly)
                                                       .SetContentText(Resources?.GetString(Resource.String.ants_online))
                                                       .SetPriority((int)NotificationImportance.Default)
                                                       .SetContentIntent(pendingIntent)
                                                       .Build();

                        // Posts under the same ID that StartForeground then uses, so the two calls
                        // show one notification rather than two.
                        manager.Notify(SERVICE_RUNNING_NOTIFICATION_ID, notification);


                    }
                }
                else
                {
                    // Before Android 8 there are no channels, so the builder takes only the
                    // context.
                    notification = new Notification.Builder(this)
                        .SetSmallIcon(Resource.Drawable.SYNOLIO_logo_imageonly)
                        .SetContentText(Resources?.GetString(Resource.String.ants_online))
                        .SetContentIntent(pendingIntent)
                        .Build();
                }

                //when you start service, it is a good idea to immediately tie the service to a system notification and move it to the foreground
                StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);
            }
            catch (System.Exception e)
            {
                // Any failure building the notification or entering the foreground is written to
                // the console and swallowed.
                System.Console.WriteLine($"#GarvoTra: {e}");
            }
            
        }

        private bool IsGarvoTraRunning()
        {
            // Relies entirely on MainApp.IsAppAlive for this service's application.
            if (MainApp.IsAppAlive(this))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Lets a bound client in the same process call GetService and reach the running
        /// MainService instance directly.
        /// </summary>
        public class MainServiceBinder : Binder
        {
            private readonly MainService service;

            public MainServiceBinder(MainService service)
            {
                this.service = service;
            }

            public MainService GetService()
            {
                return this.service;
            }
        }

    }
}
