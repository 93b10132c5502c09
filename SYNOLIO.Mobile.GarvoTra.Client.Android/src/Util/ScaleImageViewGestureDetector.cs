/*
 * Gesture listener that forwards double taps to the wrapped ScaleImageView, zooming at the tap
 * point and then calling Cutting.
 */
using Android.Views;
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public class ScaleImageViewGestureDetector : GestureDetector.SimpleOnGestureListener
    {
        readonly ScaleImageView _scaleImageView;
        public ScaleImageViewGestureDetector(ScaleImageView scaleImageView)
        {
            this._scaleImageView = scaleImageView;
        }

        /// <summary>
        /// Returning true for the down event lets the GestureDetector go on to recognise the double
        /// tap.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        public override bool OnDoubleTap(MotionEvent e)
        {
            _scaleImageView.MaxZoomTo((int)e.GetX(), (int)e.GetY());
            _scaleImageView.Cutting();
            return true;
        }
    }
}
