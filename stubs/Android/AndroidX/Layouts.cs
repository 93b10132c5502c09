// Stand-in of Xamarin.AndroidX.ConstraintLayout and Xamarin.AndroidX.SlidingPaneLayout: plain view groups; the sliding pane keeps its open state.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    /// <summary>
    /// Children are added but never placed by constraints here, unlike the AndroidX layout, which
    /// measures and positions each child from its constraint attributes.
    /// </summary>
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.SlidingPaneLayout.Widget
{
    [Register("androidx/slidingpanelayout/widget/SlidingPaneLayout")]
    public class SlidingPaneLayout : ViewGroup
    {
        public SlidingPaneLayout(Context context) : base(context) { }

        public SlidingPaneLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SlidingPaneLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected SlidingPaneLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<PanelOpenedEventArgs> PanelOpened;

        public event EventHandler<PanelClosedEventArgs> PanelClosed;

        public bool IsOpen { get; private set; }

        public virtual bool IsSlideable => true;

        public int ParallaxDistance { get; set; }

        public int SliderFadeColor { get; set; }

        public int CoveredFadeColor { get; set; }

        public void SetShadowDrawableLeft(Drawable d) { }

        public void SetShadowResourceLeft(int resId) { }

        /// <summary>
        /// The pane opens at once, PanelOpened fires immediately, and true is returned even when it
        /// was already open, whereas AndroidX slides the pane, reports the open once the slide
        /// settles, and can return false when it does not open.
        /// </summary>
        public virtual bool OpenPane()
        {
            if (!IsOpen)
            {
                IsOpen = true;
                PanelOpened?.Invoke(this, new PanelOpenedEventArgs(GetChildAt(1)));
            }

            return true;
        }

        public virtual bool ClosePane()
        {
            if (IsOpen)
            {
                IsOpen = false;
                PanelClosed?.Invoke(this, new PanelClosedEventArgs(GetChildAt(1)));
            }

            return true;
        }

        public class PanelOpenedEventArgs : EventArgs
        {
            public PanelOpenedEventArgs(View panel) { Panel = panel; }

            public View Panel { get; }
        }

        public class PanelClosedEventArgs : EventArgs
        {
            public PanelClosedEventArgs(View panel) { Panel = panel; }

            public View Panel { get; }
        }
    }
}
