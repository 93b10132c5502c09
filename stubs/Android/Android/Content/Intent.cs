// Stand-in of Mono.Android (.NET for Android): Android.Content intents, receivers, preferences, dialog callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionLocaleChanged = "android.intent.action.LOCALE_CHANGED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        // The class an explicit intent names.
        public Type ComponentType { get; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        private Bundle EnsureExtras() => Extras ??= new Bundle();

        public Intent PutExtra(string name, string value) { EnsureExtras().PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { EnsureExtras().PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { EnsureExtras().PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { EnsureExtras().PutLong(name, value); return this; }
        public Intent PutExtra(string name, double value) { EnsureExtras().PutDouble(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { EnsureExtras().PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { EnsureExtras().PutParcelable(name, value); return this; }

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name);
        public Bundle GetBundleExtra(string name) => Extras?.GetBundle(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public int DescribeContents() => 0;
        /// <summary>
        /// Writes nothing in this stub, whereas Android flattens the whole intent into the parcel.
        /// </summary>
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { }

        /// <summary>
        /// Android formats this string differently; this stub shows only the action, class name and
        /// data.
        /// </summary>
        public override string ToString() => $"Intent {{ act={Action} cmp={ComponentType?.Name} dat={Data} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }

        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}
