// Stand-in of Mono.Android (.NET for Android): Android.App notifications, pending intents, activity manager, platform fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Mimics Android notifications, pending intents, memory queries and platform fragments. A
    /// built Notification goes to Screen.Notify, and a sent PendingIntent broadcasts or starts an
    /// activity through its Context. Fragment transactions queue operations that ExecutePending
    /// later runs in order on UiLoop.
    /// </summary>
    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2,
    }

    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public bool Ongoing { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public PendingIntent DeleteIntent { get; private set; }

        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }
            public BigTextStyle BigText(string text) { Text = text; return this; }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();
            private string bigText;

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetPriority(int priority) => this;
            /// <summary>
            /// Unlike Android, a BigTextStyle's text replaces ContentText at Build instead of being
            /// kept for the expanded view; icon, priority and channel are ignored.
            /// </summary>
            public Builder SetStyle(Style style) { bigText = (style as BigTextStyle)?.Text; return this; }
            public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetDeleteIntent(PendingIntent intent) { notification.DeleteIntent = intent; return this; }

            public Notification Build()
            {
                if (bigText != null) notification.ContentText = bigText;
                return notification;
            }
        }

        public override string ToString() => string.IsNullOrEmpty(ContentTitle) ? ContentText : ContentTitle + ": " + ContentText;
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => Screen.Notify(id, notification);
        /// <summary>
        /// Does nothing, where Android registers the channel; NotificationChannel also drops its
        /// importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context context;
        private readonly bool broadcast;

        private PendingIntent(Context context, Intent intent, bool broadcast)
        {
            this.context = context;
            Intent = intent;
            this.broadcast = broadcast;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, true);
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, false);

        // Fires the intent, as when the user taps or dismisses a notification, or a system service calls back.
        public void Send() => Send(null);

        /// <summary>
        /// requestCode and flags are ignored, and fill edits the stored Intent itself, so its
        /// changes remain for later sends.
        /// </summary>
        internal void Send(Action<Intent> fill)
        {
            var intent = Intent;
            fill?.Invoke(intent);
            if (broadcast) context.SendBroadcast(intent);
            else context.StartActivity(intent);
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Sets only TotalMem, always 4 GiB, instead of the device's figures.
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo) => outInfo.TotalMem = 4L * 1024 * 1024 * 1024;

        public Android.OS.Debug.MemoryInfo[] GetProcessMemoryInfo(int[] pids) => pids.Select(_ => new Android.OS.Debug.MemoryInfo()).ToArray();

        public IList<RunningServiceInfo> GetRunningServices(int maxNum) =>
            Services.Running.Take(maxNum).Select(s => new RunningServiceInfo { Service = new ComponentName(Screen.PackageName, s.GetType().FullName) }).ToList();

        public class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem { get; set; }
        }

        public class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
    }

    // Platform fragments (android.app.Fragment), as three screens use them.
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public View View { get; internal set; }
        public Activity Activity { get; internal set; }
        public bool IsVisible => View != null && View.IsShown;

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnPause() { }
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNoTitle = 1;
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        internal readonly List<(Fragment Fragment, int ContainerId, string Tag)> added = new List<(Fragment, int, string)>();
        internal readonly List<Action> pending = new List<Action>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => added.FirstOrDefault(f => f.ContainerId == id).Fragment;
        public Fragment FindFragmentByTag(string tag) => added.FirstOrDefault(f => f.Tag == tag).Fragment;
        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;
        public T FindFragmentByTag<T>(string tag) where T : Fragment => FindFragmentByTag(tag) as T;

        internal void Add(int containerId, Fragment fragment, string tag)
        {
            fragment.Activity = activity;
            fragment.View = fragment.OnCreateView(activity.LayoutInflater, activity.FindViewById<ViewGroup>(containerId), null);
            if (fragment.View != null) activity.FindViewById<ViewGroup>(containerId)?.AddView(fragment.View);
            added.Add((fragment, containerId, tag));
            if (activity.IsResumed) fragment.OnResume();
        }

        // As Android: committed transactions run at the latest when the activity starts.
        internal void ExecutePending()
        {
            while (pending.Count > 0) { var run = pending[0]; pending.RemoveAt(0); run(); }
        }

        internal void DispatchResume()
        {
            foreach (var entry in added.ToList()) entry.Fragment.OnResume();
        }

        internal void Remove(Fragment fragment)
        {
            var entry = added.FirstOrDefault(f => f.Fragment == fragment);
            if (entry.Fragment == null) return;
            added.Remove(entry);
            if (fragment.View?.Parent is ViewGroup parent) parent.RemoveView(fragment.View);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() =>
            {
                foreach (var entry in manager.added.Where(f => f.ContainerId == containerViewId).ToList()) manager.Remove(entry.Fragment);
                manager.Add(containerViewId, fragment, tag);
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment) { operations.Add(() => manager.Remove(fragment)); return this; }
        public FragmentTransaction Show(Fragment fragment) { operations.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Visible; }); return this; }
        public FragmentTransaction Hide(Fragment fragment) { operations.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Gone; }); return this; }

        public int Commit()
        {
            manager.pending.Add(() => { foreach (var operation in operations) operation(); });
            UiLoop.Post(manager.ExecutePending);
            // Android returns a back-stack id or a negative number; this always returns 0.
            return 0;
        }
    }
}

namespace Android.OS
{
    public static class Debug
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public int DalvikPss { get; set; }
            public int NativePss { get; set; }
            public int OtherPss { get; set; }
            /// <summary>
            /// Derived from managed GC memory in KiB, so 8,388,608 bytes gives 8192; the other Pss
            /// values stay 0 unless set.
            /// </summary>
            public int TotalPss => (int)(GC.GetTotalMemory(false) / 1024);
        }
    }
}
