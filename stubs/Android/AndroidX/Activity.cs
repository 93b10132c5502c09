// Stand-in of Xamarin.AndroidX.Activity and Xamarin.AndroidX.Lifecycle: the back-press dispatcher and the lifecycle owner.
using System.Collections.Generic;
using System.Linq;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner
    {
    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : global::Android.App.Activity, AndroidX.Lifecycle.ILifecycleOwner
    {
        private OnBackPressedDispatcher onBackPressedDispatcher;

        public ComponentActivity() { }

        protected ComponentActivity(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // Back goes to the registered callbacks, then to the fragment back stack, then closes the activity.
        public OnBackPressedDispatcher OnBackPressedDispatcher => onBackPressedDispatcher ??= new OnBackPressedDispatcher(() =>
        {
            if (!PopFragmentBackStack())
            {
                base.OnBackPressed();
            }
        });

        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();

        internal virtual bool PopFragmentBackStack() => false;
    }

    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled) { Enabled = enabled; }

        public bool Enabled { get; set; }

        public abstract void HandleOnBackPressed();

        public void Remove() => Dispatcher?.Remove(this);

        internal OnBackPressedDispatcher Dispatcher { get; set; }
    }

    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        private readonly List<OnBackPressedCallback> callbacks = new List<OnBackPressedCallback>();
        private readonly System.Action fallback;

        internal OnBackPressedDispatcher(System.Action fallback) { this.fallback = fallback; }

        public void AddCallback(OnBackPressedCallback onBackPressedCallback)
        {
            onBackPressedCallback.Dispatcher = this;
            callbacks.Add(onBackPressedCallback);
        }

        /// <summary>
        /// The owner is ignored in this stub, so the callback stays registered until Remove is
        /// called; in AndroidX the callback follows the owner's lifecycle, taking part only while
        /// the owner is started and being removed when it is destroyed.
        /// </summary>
        public void AddCallback(AndroidX.Lifecycle.ILifecycleOwner owner, OnBackPressedCallback onBackPressedCallback) => AddCallback(onBackPressedCallback);

        public bool HasEnabledCallbacks() => callbacks.Any(c => c.Enabled);

        // The newest enabled callback handles the press; without one the activity's own back runs.
        public void OnBackPressed()
        {
            var callback = callbacks.LastOrDefault(c => c.Enabled);
            if (callback != null)
            {
                callback.HandleOnBackPressed();
            }
            else
            {
                fallback?.Invoke();
            }
        }

        internal void Remove(OnBackPressedCallback callback) => callbacks.Remove(callback);
    }
}
