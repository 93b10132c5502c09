// Stand-in of Mono.Android (.NET for Android): Android.Views windows, input events, surfaces.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android window, display, input-event and surface classes in memory. A Window holds
    /// its attribute values and a FrameLayout as its decor view, and finds focus from that view.
    /// Display values come from the shared Resources metrics. Touch and key events only carry the
    /// values passed to them. No surface is ever created.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        Center = 17,
        Start = 8388611,
        End = 8388613,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotTouchable = 16,
        KeepScreenOn = 128,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public int PreferredDisplayModeId { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            Context = context;
            DecorView = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
        }

        public Context Context { get; }
        public View DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        /// <summary>
        /// The resource is ignored, while Android sets it as the window background.
        /// </summary>
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public View CurrentFocus => DecorView.FindFocus();
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Only density and pixel size are copied. Android fills the other metric fields as well.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var m = Android.Content.Res.Resources.Instance.DisplayMetrics;
            outMetrics.Density = m.Density;
            outMetrics.WidthPixels = m.WidthPixels;
            outMetrics.HeightPixels = m.HeightPixels;
        }

        /// <summary>
        /// A single fixed mode, id 1 at 60 Hz, is reported whatever the device supports.
        /// </summary>
        public Mode[] GetSupportedModes() => new[] { new Mode() };

        public sealed class Mode : Java.Lang.Object
        {
            public int ModeId => 1;
            public float RefreshRate => 60f;
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float x, y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);

        public MotionEventActions Action { get; }
        /// <summary>
        /// The raw coordinates equal the view coordinates here. On Android, RawX and RawY are
        /// screen coordinates.
        /// </summary>
        public float RawX => x;
        public float RawY => y;
        public float GetX() => x;
        public float GetY() => y;
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Del = 67,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        NumLockOn = 0x200000,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent : Java.Lang.Object
    {
        private readonly int unicodeChar;

        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEvent(KeyEventActions action, Keycode code, char character) : this(action, code) { unicodeChar = character; }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }

        /// <summary>
        /// The meta state is ignored, and the result is 0 unless a character was passed to the
        /// constructor.
        /// </summary>
        public int GetUnicodeChar(MetaKeyStates metaState) => unicodeChar;
    }

    public class GestureDetector : Java.Lang.Object
    {
        private readonly SimpleOnGestureListener listener;
        private long lastDown = long.MinValue;

        public GestureDetector(Context context, SimpleOnGestureListener listener) { this.listener = listener; }

        // Two downs within 300 ms make a double tap.
        public bool OnTouchEvent(MotionEvent e)
        {
            // Up events are never handled here, so OnSingleTapUp is never called, unlike Android.
            if (e.Action != MotionEventActions.Down) return false;
            var now = Environment.TickCount64;
            var handled = listener.OnDown(e);
            if (now - lastDown <= 300) { lastDown = long.MinValue; return listener.OnDoubleTap(e) || handled; }
            lastDown = now;
            return handled;
        }

        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }

    public interface ISurfaceHolder : IJavaObject
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class Surface : Java.Lang.Object
    {
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { Holder = new SurfaceHolder(); }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { Holder = new SurfaceHolder(); }

        public ISurfaceHolder Holder { get; }

        private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            /// <summary>
            /// There is never a surface, and callbacks are dropped, so SurfaceCreated,
            /// SurfaceChanged and SurfaceDestroyed never fire.
            /// </summary>
            public Surface Surface => null;
            public void AddCallback(ISurfaceHolderCallback callback) { }
        }
    }
}
