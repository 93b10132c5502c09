// Stand-in of Mono.Android (.NET for Android): Android.App.Activity, Application, Service and the manifest attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class ActivityResultEventArgs : EventArgs
    {
        public ActivityResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }

    public class Activity : ContextThemeWrapper
    {
        private Window window;
        private FragmentManager fragmentManager;

        public Activity() { }
        protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Intent Intent { get; set; }
        public Application Application => Screen.Application;
        public Activity Parent => null;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public bool IsResumed { get; internal set; }

        // The menu built by OnCreateOptionsMenu, as the host shows it.
        public Menu OptionsMenu { get; private set; }

        public string Title { get; set; }
        public void SetTitle(int titleId) => Title = GetString(titleId);

        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager { get; } = new Android.Views.WindowManager();
        public View CurrentFocus => Window.DecorView.FindFocus();
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public ScreenOrientation RequestedOrientation { get; set; }

        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }
        internal Activity Caller { get; set; }
        internal int RequestCode { get; set; } = -1;

        public virtual void SetContentView(int layoutResID)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public virtual void SetContentView(View view)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            content.AddView(view);
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentView(view);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public void RunOnUiThread(Action action) => UiLoop.Run(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => UiLoop.Run(action.Run);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityStack.Start(this, intent, requestCode);
        public virtual void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            ActivityStack.Finish(this);
        }

        public void FinishAffinity() => ActivityStack.FinishAll();

        internal void FinishSilently() => IsFinishing = true;

        // Marks the menu invalid; it is rebuilt later on the UI loop, once however often it is marked before then
        // (a call made while it is being rebuilt is taken by that rebuild).
        private bool menuInvalid;

        public void InvalidateOptionsMenu()
        {
            if (menuInvalid) return;
            menuInvalid = true;
            UiLoop.Post(() =>
            {
                try
                {
                    var menu = new Menu(this);
                    if (OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu)) OptionsMenu = menu;
                    else OptionsMenu = null;
                }
                finally { menuInvalid = false; }
            });
        }

        /// <summary>
        /// No dialog is shown here. The callback is posted with the same permissions and a results
        /// array left at default values, whereas Android asks the user and reports each choice.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            UiLoop.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>
        /// Always false here. Android returns true after the user has denied a permission without
        /// choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnLowMemory() { }
        /// <summary>
        /// Back is handled on key down here. Android's default tracks the key on down and calls
        /// OnBackPressed on key up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back) { OnBackPressed(); return true; }
            return false;
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);

        // Lifecycle entry points the activity stack calls.
        internal void PerformCreate(Bundle state)
        {
            Screen.Application?.DispatchActivity(c => c.OnActivityCreated(this, state));
            OnCreate(state);
            InvalidateOptionsMenu();
        }

        internal void PerformStart()
        {
            isStopped = false;
            fragmentManager?.ExecutePending();
            OnStart();
            Screen.Application?.DispatchActivity(c => c.OnActivityStarted(this));
        }

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            IsResumed = true;
            OnResume();
            fragmentManager?.DispatchResume();
            OnPostResume();
            Screen.Application?.DispatchActivity(c => c.OnActivityResumed(this));
        }

        internal void PerformPause()
        {
            IsResumed = false;
            OnPause();
            Screen.Application?.DispatchActivity(c => c.OnActivityPaused(this));
        }

        // An activity that is already stopped is not stopped again.
        private bool isStopped;

        internal void PerformStop()
        {
            if (isStopped) return;
            isStopped = true;
            // State is saved on every stop here, even for a finishing activity, and always before
            // OnStop. Android skips the save for a finishing activity, and for apps targeting API
            // 28 or later saves it after onStop.
            var state = new Bundle();
            OnSaveInstanceState(state);
            Screen.Application?.DispatchActivity(c => c.OnActivitySaveInstanceState(this, state));
            OnStop();
            Screen.Application?.DispatchActivity(c => c.OnActivityStopped(this));
        }

        internal void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
            Screen.Application?.DispatchActivity(c => c.OnActivityDestroyed(this));
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void Attach(Context baseContext, Intent intent)
        {
            AttachBaseContext(baseContext);
            Intent = intent;
        }
    }

    public class Application : ContextWrapper
    {
        private readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base(null) { }
        protected Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static Context Context => Screen.Application;

        public virtual void OnCreate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

        internal void DispatchActivity(Action<IActivityLifecycleCallbacks> action)
        {
            foreach (var callback in callbacks.ToArray()) action(callback);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(null) { }
        protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Application Application => Screen.Application;

        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        public void StartForeground(int id, Notification notification) => Screen.Notify(id, notification);

        internal void Attach(Context baseContext) => AttachBaseContext(baseContext);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}
