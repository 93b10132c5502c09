/*
 * Zoomable image view driven by one matrix, which it sets as ImageMatrix. Every touch goes to a
 * gesture detector built with a ScaleImageViewGestureDetector listener. MaxZoomTo toggles between
 * the unscaled image and MaxScale. Cutting pulls the translation back inside the image bounds. The
 * scale field records which of the two states the matrix is in, so changing the matrix elsewhere
 * would make the toggle and the clamp disagree with it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    /// <summary>
    /// Image view that a double tap zooms to MaxScale around the tapped point, and a second
    /// double tap zooms back to the whole image.
    /// </summary>
    public class ScaleImageView : ImageView
    {
        private const float MaxScale = 3f;

        private readonly Matrix matrix = new Matrix();
        /// <summary>
        /// Reused buffer for Matrix.GetValues, which fills the nine entries of the 3x3 matrix.
        /// </summary>
        private readonly float[] matrixValues = new float[9];
        private GestureDetector gestureDetector;
        private float scale = 1f;

        public ScaleImageView(Context context) : base(context)
        {
            Initialise(context);
        }

        public ScaleImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialise(context);
        }

        protected ScaleImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void Initialise(Context context)
        {
            // The Matrix scale type makes the view draw through ImageMatrix, which both zoom
            // methods set.
            SetScaleType(ScaleType.Matrix);
            gestureDetector = new GestureDetector(context, new ScaleImageViewGestureDetector(this));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // The view's reaction to touch is whatever the detector reports.
            return gestureDetector.OnTouchEvent(e);
        }

        public void MaxZoomTo(int x, int y)
        {
            if (scale > 1f)
            {
                matrix.Reset();
                scale = 1f;
            }
            else
            {
                matrix.PostScale(MaxScale, MaxScale);
                // Scaling about the origin and then shifting by -x*(MaxScale-1) keeps the tapped
                // point fixed: with x = 100, scaling moves it to 300 and the shift of -200 brings
                // it back to 100.
                matrix.PostTranslate(-x * (MaxScale - 1), -y * (MaxScale - 1));
                scale = MaxScale;
            }

            // Reassigning ImageMatrix makes the view redraw with the changed matrix.
            ImageMatrix = matrix;
        }

        /// <summary>
        /// Moves the zoomed image back so that no empty space shows at its edges.
        /// </summary>
        public void Cutting()
        {
            matrix.GetValues(matrixValues);
            var minX = Width - Width * scale;
            var minY = Height - Height * scale;
            // Clamps the translation to between minX and 0: at scale 3 on a 400 px wide view minX
            // is -800, so a translation of -900 moves by +100 and one of 50 moves by -50.
            var dx = Math.Min(0, Math.Max(minX, matrixValues[Matrix.MtransX])) - matrixValues[Matrix.MtransX];
            var dy = Math.Min(0, Math.Max(minY, matrixValues[Matrix.MtransY])) - matrixValues[Matrix.MtransY];
            matrix.PostTranslate(dx, dy);
            ImageMatrix = matrix;
        }
    }
}
