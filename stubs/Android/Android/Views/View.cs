// Stand-in of Mono.Android (.NET for Android): Android.Views.View.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        private IOnClickListener clickListener;
        private IOnLongClickListener longClickListener;
        private IOnTouchListener touchListener;
        private bool enabled = true;
        private bool focused;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { ApplyAttributes(attrs); }
        /// <summary>
        /// defStyleAttr and defStyleRes are ignored, where Android applies that style.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context Context { get; private set; }
        public Resources Resources => Context?.Resources ?? Resources.Instance;
        public virtual int Id { get; set; } = -1;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public virtual bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public virtual bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool SaveEnabled { get; set; } = true;
        public bool DrawingCacheEnabled { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public string ContentDescription { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public IViewParent Parent { get; internal set; }
        public TextAlignment TextAlignment { get; set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent) view = parent;
                return view;
            }
        }

        /// <summary>
        /// A new Binder comes back on each call, where Android returns the window's token, or null
        /// when the view is detached.
        /// </summary>
        public IBinder WindowToken => new Binder();

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public bool HasFocus => focused;
        public bool IsFocused => focused;
        /// <summary>
        /// Window attachment is not checked, so a detached view with all ancestors visible counts
        /// as shown, unlike Android.
        /// </summary>
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }

        // Subscribing to Click sets a click listener, which makes the view clickable.
        private EventHandler click;
        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove => click -= value;
        }
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public bool HasOnClickListeners => clickListener != null || click != null;

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        public void SetOnLongClickListener(IOnLongClickListener listener)
        {
            longClickListener = listener;
            LongClickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        public virtual bool PerformClick()
        {
            // Android's performClick has no enabled check; here a disabled view never clicks.
            if (!Enabled) return false;
            OnPerformClick();
            bool handled = false;
            if (clickListener != null) { clickListener.OnClick(this); handled = true; }
            if (click != null) { click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        // Lets compound buttons toggle before the click listeners run.
        internal virtual void OnPerformClick() { }

        public virtual bool PerformLongClick()
        {
            if (!Enabled) return false;
            if (longClickListener != null && longClickListener.OnLongClick(this)) return true;
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                return args.Handled;
            }
            return false;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e)) return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        private static int nextGeneratedId = 1;
        /// <summary>
        /// The first id returned is 2, and ids grow without Android's wrap below 0x00FFFFFF.
        /// </summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref nextGeneratedId);
        public void PostInvalidate() => Invalidate();

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Any Up on a clickable view clicks, with no press, long-press or bounds tracking as
            // in Android.
            if (e.Action == MotionEventActions.Up && Clickable) return PerformClick();
            return Clickable;
        }

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var value) ? value : null;
        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public virtual View FindFocus() => focused ? this : null;

        public bool RequestFocus()
        {
            // Visibility, enabled state and touch mode are not checked, and the parent gets no
            // RequestChildFocus, unlike Android.
            if (!Focusable && !(this is Android.Widget.EditText)) return false;
            var root = RootView;
            var current = root.FindFocus();
            if (current == this) return true;
            current?.SetFocused(false);
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus() => SetFocused(false);

        internal void SetFocused(bool value)
        {
            if (focused == value) return;
            focused = value;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Drawable { ResourceId = resid };
        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>
        /// Fits-system-windows, invalidation and layout requests do nothing in this stub.
        /// </summary>
        public void SetFitsSystemWindows(bool fitSystemWindows) { }
        public void Invalidate() { }
        public virtual void RequestLayout() { }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec's size is taken whatever its mode, so an Unspecified spec of 0 measures 0,
            // where Android uses the suggested minimum size.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>
        /// Only OnDraw runs; no background or children are drawn, unlike Android.
        /// </summary>
        public void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        internal virtual void DispatchAttached(bool attached)
        {
            if (attached) OnAttachedToWindow();
            else OnDetachedFromWindow();
        }

        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            // Scroll offsets and the window position are left out, where Android includes them.
            for (View v = this; v != null; v = v.Parent as View) { x += v.Left; y += v.Top; }
            location[0] = x;
            location[1] = y;
        }

        /// <summary>
        /// A new animator comes back on each call, and it changes no properties: only timing and
        /// listener calls are kept.
        /// </summary>
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public bool Post(Action action)
        {
            Android.StandIn.UiLoop.Post(action);
            return true;
        }

        private void ApplyAttributes(IAttributeSet attrs)
        {
            // Only id, visibility, enabled, clickable and focusable are read; padding, background
            // and tag are ignored.
            if (attrs == null) return;
            var id = attrs.GetAttributeValue(Android.StandIn.ResourceTable.AndroidNs, "id");
            if (id != null) Id = Android.StandIn.ResourceTable.ResolveReference(id);
            switch (attrs.GetAttributeValue(Android.StandIn.ResourceTable.AndroidNs, "visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            var enabledValue = attrs.GetAttributeValue(Android.StandIn.ResourceTable.AndroidNs, "enabled");
            if (enabledValue != null) enabled = enabledValue != "false";
            if (attrs.GetAttributeValue(Android.StandIn.ResourceTable.AndroidNs, "clickable") == "true") Clickable = true;
            if (attrs.GetAttributeValue(Android.StandIn.ResourceTable.AndroidNs, "focusable") == "true") Focusable = true;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000),
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestChildFocus(View child, View focused);
    }

    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;
        private long startDelay;
        private long duration = 300;
        private Android.Animation.Animator.IAnimatorListener listener;
        private bool started;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
            Android.StandIn.UiLoop.Post(Start);
        }

        public ViewPropertyAnimator SetStartDelay(long delay) { startDelay = delay; return this; }
        public ViewPropertyAnimator SetDuration(long value) { duration = value; return this; }
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener value) { listener = value; return this; }

        public void Start()
        {
            if (started) return;
            started = true;
            var animator = new Android.Animation.Animator();
            listener?.OnAnimationStart(animator);
            var l = listener;
            // The end listener runs after start delay plus duration, for example 100 + 300 = 400
            // ms.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(startDelay + duration))
                .ContinueWith(_ => Android.StandIn.UiLoop.Post(() => l?.OnAnimationEnd(animator)));
        }
    }
}
