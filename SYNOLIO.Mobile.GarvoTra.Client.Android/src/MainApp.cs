/*
 * Sets up the Android application: OnCreate builds an Autofac container from five modules,
 * resolves the crash report service from it, registers it as the common service locator, and only
 * then runs the base start-up. GetApplicationBootstrapper gives the base class a bootstrapper from
 * the same container, so every part of start-up shares one set of registrations. Unhandled
 * exceptions and app-not-responding events are recorded through the crash report service. ANR
 * events are also broadcast as fatal notifications, but only once ApplicationManager is
 * initialised. The ANR watchdog reports back to this class only after SetupANRWatchDog has started
 * it.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Ioc;
using SYNOLIO.Mobile.GarvoTra.Client.Ioc;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Ioc;
using CommonServiceLocator;
using Java.Lang;
using Plugin.CurrentActivity;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Thread = Java.Lang.Thread;
using SYNOLIO.Broadcast;
using Microsoft.Maui.ApplicationModel;



namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Application(Debuggable = false, Icon = "@drawable/SYNOLIO_logo_imageonly")]
    public class MainApp : ApplicationEntry, Xamarin.ANRWatchDog.ANRWatchDog.IANRListener
    {
        public const string PackageName = "com.brirodor.garvotra";

        public const string LogTag = "SYNOLIO.Mobile.GarvoTra.Client.Android";

        /// <summary>
        /// Stays null until OnCreate builds it; after that it is the single source for the crash
        /// report service, the service locator and the bootstrapper.
        /// </summary>
        private IContainer container = null;

        /// <summary>
        /// Resolved right after the container is built and shared by the unhandled-exception
        /// handler and the ANR callback.
        /// </summary>
        private ICrashReportService crashReportService = null;
        public MainApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Casts the context's ApplicationContext to MainApp, which throws InvalidCastException if
        /// the application object is another class, then defers to the instance IsAppAlive
        /// inherited from ApplicationEntry.
        /// </summary>
        public static bool IsAppAlive(Context context)
        {
            MainApp m_ApplicationInstance = ((MainApp)context.ApplicationContext);
            return m_ApplicationInstance.IsAppAlive();
        }

        public override void OnCreate()
        {
            // initialising cross platform current activity from Nuget
            // this must be done before any use about cross platform current activity
            CrossCurrentActivity.Current.Init(this);

            //override base method to ensure platform specifics are set before other modules initialise
            container = new SynolioContainerBuilder()
                .RegisterModule<MobileClientModule>()
                .RegisterModule<CollectionRouteClientModule>()
                .RegisterModule<MobileAndroidModule>()
                .RegisterModule<FrameworkClientModule>()
                .RegisterModule<FrameworkAndroidModule>()
                .Build();

            crashReportService = container.Resolve<ICrashReportService>();

            // The provider lambda wraps the same container, so ServiceLocator lookups resolve the
            // same registrations as direct container calls.
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));

            base.OnCreate();

            Platform.Init(this);
        }

        public static Context GetContext()
        {
            return Application.Context;
        }


        protected override void OnUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            // Only System.Exception objects are stored; any other exception object reaches the
            // base handler unrecorded.
            if (e.ExceptionObject is System.Exception exception)
            {
                crashReportService.StoreCrash(exception);
            }
            base.OnUnhandledException(sender, e);
        }

        protected override IApplicationBootstrapper GetApplicationBootstrapper()
        {
            return container.Resolve<GarvoTraAndroidBootstrapper>();
        }

        /// <summary>
        /// Broadcasts only when ApplicationManager reports it is initialised, and writes any
        /// failure's stack trace to the console instead of rethrowing, so a reporting failure never
        /// escapes the caller.
        /// </summary>
        private static void SafeBroadcast(NotificationMessage message)
        {
            try
            {
                if(ApplicationManager.IsInitialised)
                    ApplicationManager.Instance.Broadcast(message);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }
        }
        public void OnAppNotResponding(Xamarin.ANRWatchDog.ANRError error)
        {
            // Storing and broadcasting sit in separate try blocks, so a failed store is itself
            // broadcast as a notification and the ANR broadcast below still runs.
            try
            {
                crashReportService.StoreAnr(error);
            }
            catch (System.Exception e)
            {
                SafeBroadcast(new NotificationMessage(e, nameof(OnAppNotResponding)));
            }


            try
            {
                string text = global::System.Environment.NewLine;
                // Joins three parts with the platform newline, so the message reads as three
                // lines: "#ANR", the error message, then the main stack trace.
                string message = string.Join(text, ["#ANR", error.Message, error.GetMainStackTrace()]);
                // Flags the notification as an ANR event and attaches the recent UI events held by
                // the crash report service.
                var additionalProperties = new Dictionary<string, string>
                {
                    { "IsAnrEvent", "true" } ,
                    { "LastUiEvents", crashReportService.GetLastUiEvents() }
                };
                SafeBroadcast(new NotificationMessage(message, isFatalMessage: true, additionalProperties: additionalProperties));
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
            }

        }

        /// <summary>
        /// Each call starts a new watchdog thread; registering this instance as the listener routes
        /// detected hangs to OnAppNotResponding.
        /// </summary>
        public void SetupANRWatchDog()
        {
            var thread = new Xamarin.ANRWatchDog.ANRWatchDog()
                .SetIgnoreDebugger(true)
                .SetLogThreadsWithoutStackTrace(true)
                .SetANRListener(this);
            thread.Start();
        }
    }

}
