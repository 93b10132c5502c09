// Stand-in of Mono.Android (.NET for Android): Android.Content.Context and its wrappers.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string UsbService = "usb";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Resources Resources => Resources.Instance;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual Resources.Theme Theme => Resources.Theme.Instance;
        public virtual Context ApplicationContext => (Context)Screen.Application ?? this;
        public virtual string PackageName => Screen.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Java.IO.File FilesDir => Folder("files");
        public virtual Java.IO.File CacheDir => Folder("cache");

        public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(type == null ? "external/files" : System.IO.Path.Combine("external/files", type));

        private static Java.IO.File Folder(string name)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Screen.DataFolder, name));
            dir.Mkdirs();
            return dir;
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(this, name);

        public virtual void StartActivity(Intent intent) => ActivityStack.Start(this, intent, -1);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent intent) => Services.Start(this, intent);
        public virtual ComponentName StartForegroundService(Intent intent) => Services.Start(this, intent);

        public virtual void SendBroadcast(Intent intent) => Receivers.Send(this, intent);

        /// <summary>
        /// Always returns null and only records the registration, unlike Android, which returns the
        /// last sticky broadcast matching the filter.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Receivers.Register(receiver, filter);
            return null;
        }

        /// <summary>
        /// The flags are ignored here, unlike Android, which checks them when exporting the
        /// receiver.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Receivers.Unregister(receiver);

        public virtual Permission CheckCallingOrSelfPermission(string permission) => Permission.Granted;
        /// <summary>
        /// Every permission is reported as granted, unlike Android, which answers from the
        /// permissions the app actually holds.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }

        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);
    }

    /// <summary>
    /// Members are not forwarded to BaseContext as they are on Android; they run Context's own
    /// bodies, whatever base context is attached.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context BaseContext { get; private set; }

        protected void AttachBaseContext(Context baseContext) => BaseContext = baseContext;
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }

    [Flags]
    public enum ReceiverFlags
    {
        Exported = 2,
        NotExported = 4,
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        ReorderToFront = 0x00020000,
        ClearTask = 0x00008000,
        SingleTop = 0x20000000,
    }
}

namespace Android.Views
{
    using Android.Content;

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null) { }
        /// <summary>
        /// The theme resource id is ignored here, unlike Android, which applies it to the wrapper.
        /// </summary>
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
        protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
