/*
 * Frame layout that raises OnTouchDown and OnTouchUp for the touch down and up events it
 * dispatches, then passes every event on unchanged.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public class TouchableEventView : FrameLayout
    {
        public TouchableEventView(Context context) : base(context) { }
        public TouchableEventView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TouchableEventView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TouchableEventView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public Action OnTouchUp;
        public Action OnTouchDown;
        /// <summary>
        /// Dispatch runs before children see the event, so the callbacks fire even when a child
        /// handles the touch. Other actions, such as move or cancel, raise neither callback.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    OnTouchDown?.Invoke();
                    break;
                case MotionEventActions.Up:
                    OnTouchUp?.Invoke();
                    break;
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
