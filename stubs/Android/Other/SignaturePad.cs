// Stand-in of Xamarin.Controls.SignaturePad (Xamarin.Controls.SignaturePadView): keeps strokes; a tap signs a short stroke, as a finger would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Bitmap = Android.Graphics.Bitmap;
using Color = Android.Graphics.Color;

namespace Xamarin.Controls
{
    public class SignaturePadView : RelativeLayout
    {
        private const int DefaultWidth = 400;
        private const int DefaultHeight = 200;

        private readonly List<PointF[]> strokes = new List<PointF[]>();

        public SignaturePadView(Context context) : base(context) { }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SignaturePadView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected SignaturePadView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        public Color StrokeColor { get; set; } = new Color(0, 0, 0);

        public float StrokeWidth { get; set; } = 2f;

        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);

        public bool IsBlank => strokes.Count == 0;

        public PointF[][] Strokes => strokes.ToArray();

        public PointF[] Points => strokes.SelectMany(s => s).ToArray();

        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        public void LoadStrokes(PointF[][] loadedStrokes)
        {
            strokes.Clear();
            strokes.AddRange(loadedStrokes.Where(s => s != null && s.Length > 0));
        }

        // A tap draws one stroke across the pad, sampled as a finger's motion events are (60 points).
        public override bool PerformClick()
        {
            if (!Enabled)
            {
                return false;
            }

            float width = Width > 0 ? Width : DefaultWidth, height = Height > 0 ? Height : DefaultHeight;
            // Each tap sets its stroke a tenth of the height lower, cycling through five rows. On
            // the 400 by 200 default pad the first stroke runs from x 80 to 316 at y 60 and sags
            // almost 20 lower midway.
            float y = height * (0.3f + 0.1f * (strokes.Count % 5));
            strokes.Add(Enumerable.Range(0, 60).Select(i => new PointF(width * (0.2f + 0.01f * i), y + height * 0.1f * (float)Math.Sin(i * Math.PI / 59))).ToArray());
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
            return base.PerformClick();
        }

        public Bitmap GetImage(Color strokeColor, Color fillColor, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            int width = Width > 0 ? Width : DefaultWidth, height = Height > 0 ? Height : DefaultHeight;
            var points = Points;
            float offsetX = 0, offsetY = 0;
            if (shouldCrop && points.Length > 0)
            {
                int margin = (int)Math.Ceiling(StrokeWidth) + 1;
                offsetX = Math.Max(0, points.Min(p => p.X) - margin);
                offsetY = Math.Max(0, points.Min(p => p.Y) - margin);
                width = Math.Max(1, (int)Math.Ceiling(points.Max(p => p.X) - offsetX) + margin);
                height = Math.Max(1, (int)Math.Ceiling(points.Max(p => p.Y) - offsetY) + margin);
            }

            var image = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            image.EraseColor(fillColor.ToArgb());
            int thickness = Math.Max(1, (int)Math.Round(StrokeWidth));
            foreach (var stroke in strokes)
            {
                for (int i = 1; i < stroke.Length; i++)
                {
                    DrawLine(image, stroke[i - 1].X - offsetX, stroke[i - 1].Y - offsetY, stroke[i].X - offsetX, stroke[i].Y - offsetY, thickness, strokeColor.ToArgb());
                }
            }

            return image;
        }

        /// <summary>
        /// Points are stamped as thickness-wide squares reaching right and down from each sample.
        /// The library instead draws strokes as smooth paths on a canvas.
        /// </summary>
        private static void DrawLine(Bitmap image, float x0, float y0, float x1, float y1, int thickness, int color)
        {
            int steps = (int)Math.Ceiling(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0))) + 1;
            for (int i = 0; i <= steps; i++)
            {
                int x = (int)Math.Round(x0 + (x1 - x0) * i / steps);
                int y = (int)Math.Round(y0 + (y1 - y0) * i / steps);
                for (int dx = 0; dx < thickness; dx++)
                {
                    for (int dy = 0; dy < thickness; dy++)
                    {
                        image.SetPixelSafe(x + dx, y + dy, color);
                    }
                }
            }
        }
    }
}
