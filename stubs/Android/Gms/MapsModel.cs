// Stand-in of Xamarin.GooglePlayServices.Maps (Android.Gms.Maps.Model): plain value and shape objects; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // Values are stored as given, whereas the library clamps latitude to between -90 and
            // 90 and wraps longitude into -180 to 180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override bool Equals(object obj) => obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            // No check is made that the south edge lies below the north edge, which the library
            // rejects.
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        /// <summary>
        /// Center and Contains use plain minimum-to-maximum comparisons, so bounds that cross the
        /// 180th meridian are not handled as the library handles them.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        public bool Contains(LatLng point) =>
            point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude &&
            point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (points.Count == 0)
                {
                    throw new Java.Lang.IllegalStateException("no included points");
                }

                // The box takes the smallest and largest longitude, while the library may choose a
                // box that crosses the 180th meridian when that is narrower.
                return new LatLngBounds(
                    new LatLng(points.Min(p => p.Latitude), points.Min(p => p.Longitude)),
                    new LatLng(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public static Builder InvokeBuilder() => new Builder();

        public sealed class Builder : Java.Lang.Object
        {
            private LatLng target;
            private float zoom;
            private float tilt;
            private float bearing;

            public Builder Target(LatLng location)
            {
                target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                this.zoom = zoom;
                return this;
            }

            public Builder Tilt(float tilt)
            {
                this.tilt = tilt;
                return this;
            }

            public Builder Bearing(float bearing)
            {
                this.bearing = bearing;
                return this;
            }

            public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
        }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string source) { Source = source; }

        internal string Source { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor("resource:" + resourceId);

        /// <summary>
        /// The bitmap is ignored; the descriptor only records its kind.
        /// </summary>
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor("bitmap");

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("default");

        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor("default:" + hue);
    }

    public class PatternItem : Java.Lang.Object
    {
        public PatternItem() { }

        protected PatternItem(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public sealed class Dot : PatternItem
    {
        public Dot() { }
    }

    public sealed class Gap : PatternItem
    {
        public Gap(float length) { Length = length; }

        public float Length { get; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public float Alpha { get; private set; } = 1f;
        public bool IsDraggable { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetAlpha(float alpha)
        {
            Alpha = alpha;
            return this;
        }

        public MarkerOptions Draggable(bool draggable)
        {
            IsDraggable = draggable;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor iconDescriptor)
        {
            Icon = iconDescriptor;
            return this;
        }

        public MarkerOptions Anchor(float u, float v)
        {
            AnchorU = u;
            AnchorV = v;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Marker(GoogleMap map, string id, MarkerOptions options) : base(GoogleMap.NewHandle(), JniHandleOwnership.DoNotTransfer)
        {
            this.map = map;
            Id = id;
            // The options' icon and anchor are not carried to the marker, which has neither.
            Position = options.Position;
            Title = options.Title;
            Alpha = options.Alpha;
            Draggable = options.IsDraggable;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public float Alpha { get; set; }

        public bool Draggable { get; set; }

        public bool Visible { get; set; } = true;

        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void HideInfoWindow() => IsInfoWindowShown = false;

        public void Remove() => map.Markers.Remove(this);
    }

    public sealed class CircleOptions : Java.Lang.Object
    {
        public LatLng Center { get; private set; }
        public double Radius { get; private set; }
        public int FillColor { get; private set; }
        public int StrokeColor { get; private set; }
        public float StrokeWidth { get; private set; } = 10f;
        public float ZIndex { get; private set; }

        public CircleOptions InvokeCenter(LatLng center)
        {
            Center = center;
            return this;
        }

        public CircleOptions InvokeRadius(double radius)
        {
            Radius = radius;
            return this;
        }

        public CircleOptions InvokeFillColor(int color)
        {
            FillColor = color;
            return this;
        }

        public CircleOptions InvokeStrokeColor(int color)
        {
            StrokeColor = color;
            return this;
        }

        public CircleOptions InvokeStrokeWidth(float width)
        {
            StrokeWidth = width;
            return this;
        }

        public CircleOptions InvokeZIndex(float zIndex)
        {
            ZIndex = zIndex;
            return this;
        }
    }

    public sealed class Circle : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Circle(GoogleMap map, CircleOptions options) : base(GoogleMap.NewHandle(), JniHandleOwnership.DoNotTransfer)
        {
            this.map = map;
            Center = options.Center;
            Radius = options.Radius;
            FillColor = options.FillColor;
            StrokeColor = options.StrokeColor;
            StrokeWidth = options.StrokeWidth;
            ZIndex = options.ZIndex;
        }

        public LatLng Center { get; set; }
        public double Radius { get; set; }
        public int FillColor { get; set; }
        public int StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public float ZIndex { get; set; }
        public bool Visible { get; set; } = true;

        public void Remove() => map.Circles.Remove(this);
    }

    public sealed class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> points = new List<LatLng>();

        public float Width { get; private set; } = 10f;
        public int Color { get; private set; }
        public IList<PatternItem> Pattern { get; private set; }

        public PolylineOptions Add(LatLng point)
        {
            points.Add(point);
            return this;
        }

        public PolylineOptions InvokeWidth(float width)
        {
            Width = width;
            return this;
        }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        public PolylineOptions InvokePattern(IList<PatternItem> pattern)
        {
            Pattern = pattern;
            return this;
        }
    }

    public sealed class Polyline : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Polyline(GoogleMap map, PolylineOptions options) : base(GoogleMap.NewHandle(), JniHandleOwnership.DoNotTransfer)
        {
            this.map = map;
            // The options' pattern is not carried to the polyline.
            Points = options.points.ToList();
            Width = options.Width;
            Color = options.Color;
        }

        public IList<LatLng> Points { get; set; }
        public float Width { get; set; }
        public int Color { get; set; }
        public bool Visible { get; set; } = true;

        public void Remove() => map.Polylines.Remove(this);
    }

    public sealed class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }

        public LatLngBounds LatLngBounds { get; }
    }
}
