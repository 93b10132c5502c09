// Stand-in of Mono.Android (.NET for Android): what the device shows (activity stack, dialogs, toasts,
// notifications) and the app's folders, for the host to start, show and drive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.StandIn
{
    public static class Screen
    {
        private static readonly object gate = new object();
        private static readonly List<string> toasts = new List<string>();
        private static readonly List<object> dialogs = new List<object>();
        private static readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();

        public static Assembly AppAssembly { get; set; }
        public static string AppFolder { get; set; } = AppContext.BaseDirectory;
        public static string DataFolder { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "data");
        public static string PackageName { get; set; } = "com.standin.app";
        public static Application Application { get; private set; }

        // The location the host reports (latitude, longitude); null when it reports none.
        public static Android.Locations.Location Location { get; set; }

        public static IReadOnlyList<Activity> Activities => ActivityStack.Items;
        public static Activity CurrentActivity => ActivityStack.Top;

        // Open dialogs and popups (Dialog, PopupMenu, PopupWindow), the last one on top.
        public static IReadOnlyList<object> Dialogs { get { lock (gate) return dialogs.ToList(); } }

        public static IReadOnlyList<string> Toasts { get { lock (gate) return toasts.ToList(); } }

        public static IReadOnlyDictionary<int, Notification> Notifications { get { lock (gate) return new Dictionary<int, Notification>(notifications); } }

        // Creates the application class through its (IntPtr, JniHandleOwnership) constructor and runs OnCreate.
        public static Application StartApplication(Type applicationType)
        {
            var ctor = applicationType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            Application = ctor != null
                ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                : (Application)Activator.CreateInstance(applicationType, true);
            Application.OnCreate();
            return Application;
        }

        public static void StartActivity(Type activityType) => Application.StartActivity(new Intent(Application, activityType).AddFlags(ActivityFlags.NewTask));

        public static void SendBroadcast(Intent intent) => Receivers.Send(Application, intent);

        // Back key on the top activity or open dialog.
        public static void Back()
        {
            var top = Dialogs.LastOrDefault();
            if (top is Dialog dialog) { if (dialog.Cancelable) dialog.Cancel(); return; }
            if (top is Android.Widget.PopupMenu popup) { popup.Dismiss(); return; }
            if (top is Android.Widget.PopupWindow window) { window.Dismiss(); return; }
            CurrentActivity?.OnBackPressed();
        }

        internal static void AddToast(string text) { lock (gate) toasts.Add(text); }
        public static void ClearToasts() { lock (gate) toasts.Clear(); }

        internal static void AddDialog(object dialog) { lock (gate) { dialogs.Remove(dialog); dialogs.Add(dialog); } }
        internal static void RemoveDialog(object dialog) { lock (gate) dialogs.Remove(dialog); }

        internal static void Notify(int id, Notification notification) { lock (gate) notifications[id] = notification; }
    }

    // The task's activities and their lifecycle, run on the UI thread.
    internal static class ActivityStack
    {
        private static readonly List<Activity> stack = new List<Activity>();

        public static IReadOnlyList<Activity> Items { get { lock (stack) return stack.ToList(); } }
        public static Activity Top { get { lock (stack) return stack.LastOrDefault(a => !a.IsFinishing); } }

        public static void Start(Context from, Intent intent, int requestCode)
        {
            var caller = from as Activity;
            if (intent.ComponentType == null)
            {
                if (caller != null && requestCode >= 0) ExternalApps.Handle(caller, intent, requestCode);
                return;
            }
            if (typeof(Service).IsAssignableFrom(intent.ComponentType)) { Services.Start(from, intent); return; }
            UiLoop.Post(() => Launch(caller, intent, requestCode));
        }

        private static void Launch(Activity caller, Intent intent, int requestCode)
        {
            var flags = intent.Flags;
            Activity existing;
            lock (stack) existing = stack.LastOrDefault(a => a.GetType() == intent.ComponentType && !a.IsFinishing);
            if (existing != null && (flags & (ActivityFlags.ClearTop | ActivityFlags.ReorderToFront)) != 0)
            {
                var top = Top;
                // With ClearTop the existing activity is always kept and receives the new intent
                // here, where Android, for a standard launch mode without SingleTop, finishes that
                // activity and creates a new instance.
                if ((flags & ActivityFlags.ClearTop) != 0)
                {
                    List<Activity> above;
                    lock (stack) above = stack.Skip(stack.IndexOf(existing) + 1).ToList();
                    foreach (var a in Enumerable.Reverse(above)) { a.FinishSilently(); Destroy(a); }
                }
                else
                {
                    lock (stack) { stack.Remove(existing); stack.Add(existing); }
                }
                if (top != existing && top != null && top.IsResumed) top.PerformPause();
                existing.Intent = intent;
                existing.PerformNewIntent(intent);
                existing.PerformRestart();
                existing.PerformStart();
                existing.PerformResume();
                if (top != existing && top != null && !top.IsFinishing) top.PerformStop();
                return;
            }

            var below = Top;
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Attach(Screen.Application, intent);
            if (requestCode >= 0) { activity.Caller = caller; activity.RequestCode = requestCode; }
            if (below != null && below.IsResumed) below.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing) return;
            activity.PerformStart();
            activity.PerformResume();
            below?.PerformStop();
        }

        public static void Finish(Activity activity)
        {
            UiLoop.Post(() =>
            {
                bool wasTop = activity == TopIncludingFinishing();
                if (activity.IsResumed) activity.PerformPause();
                lock (stack) stack.Remove(activity);
                if (activity.Caller != null && activity.RequestCode >= 0)
                    activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                var next = Top;
                if (wasTop && next != null && !next.IsResumed)
                {
                    next.PerformRestart();
                    next.PerformStart();
                    next.PerformResume();
                }
                if (!activity.IsDestroyed)
                {
                    activity.PerformStop();
                    activity.PerformDestroy();
                }
            });
        }

        private static Activity TopIncludingFinishing() { lock (stack) return stack.LastOrDefault(); }

        private static void Destroy(Activity activity)
        {
            lock (stack) stack.Remove(activity);
            if (activity.IsResumed) activity.PerformPause();
            activity.PerformStop();
            activity.PerformDestroy();
        }

        public static void FinishAll()
        {
            foreach (var activity in Items) activity.Finish();
        }

        // Result of a call into another app, delivered to the caller on the UI thread.
        public static void DeliverResult(Activity caller, int requestCode, Result result, Intent data) =>
            UiLoop.Post(() => caller.PerformActivityResult(requestCode, result, data));
    }

    internal static class Services
    {
        private static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        private static int startId;

        public static ComponentName Start(Context from, Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null) return null;
            // The system records a started service at once; its OnCreate and OnStartCommand run later on the UI thread.
            if (!running.TryGetValue(type, out var service))
            {
                service = (Service)Activator.CreateInstance(type, true);
                service.Attach(Screen.Application);
                running[type] = service;
                UiLoop.Post(() => service.OnCreate());
            }
            UiLoop.Post(() => service.OnStartCommand(intent, StartCommandFlags.None, ++startId));
            return new ComponentName(Screen.PackageName, type.FullName);
        }

        public static IEnumerable<Service> Running => running.Values.ToList();
    }

    internal static class Receivers
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> registered = new List<(BroadcastReceiver, IntentFilter)>();

        public static void Register(BroadcastReceiver receiver, IntentFilter filter) { lock (registered) registered.Add((receiver, filter)); }
        public static void Unregister(BroadcastReceiver receiver) { lock (registered) registered.RemoveAll(r => r.Receiver == receiver); }

        public static void Send(Context context, Intent intent)
        {
            UiLoop.Post(() =>
            {
                if (intent.ComponentType != null)
                {
                    var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType, true);
                    receiver.OnReceive(context, intent);
                    return;
                }
                List<BroadcastReceiver> targets;
                lock (registered) targets = registered.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                foreach (var receiver in targets) receiver.OnReceive(context, intent);
            });
        }
    }
}
