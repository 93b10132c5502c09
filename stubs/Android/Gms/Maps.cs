// Stand-in of Xamarin.GooglePlayServices.Maps (Android.Gms.Maps): a map that draws nothing but keeps its markers, shapes and camera.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        private static long handles;
        private int markerCount;

        internal readonly List<Marker> Markers = new List<Marker>();
        internal readonly List<Circle> Circles = new List<Circle>();
        internal readonly List<Polyline> Polylines = new List<Polyline>();

        internal GoogleMap() : base(NewHandle(), JniHandleOwnership.DoNotTransfer) { }

        internal static IntPtr NewHandle() => new IntPtr(Interlocked.Increment(ref handles));

        public interface IOnMapLoadedCallback
        {
            void OnMapLoaded();
        }

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);

            View GetInfoWindow(Marker marker);
        }

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MarkerDragStartEventArgs> MarkerDragStart;
        public event EventHandler<MarkerDragEventArgs> MarkerDrag;
        public event EventHandler<MarkerDragEndEventArgs> MarkerDragEnd;
        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public int MapType { get; set; } = MapTypeNormal;

        public UiSettings UiSettings { get; } = new UiSettings();

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2f, 0f, 0f);

        public Projection Projection => new Projection(this);

        public bool TrafficEnabled { get; set; }

        public bool BuildingsEnabled { get; set; } = true;

        public bool MyLocationEnabled { get; set; }

        public bool IsIndoorEnabled { get; private set; } = true;

        /// <summary>
        /// Both zoom limits are fixed here, whereas the library's depend on the current map and
        /// location.
        /// </summary>
        public float MinZoomLevel => 2f;

        public float MaxZoomLevel => 21f;

        internal IInfoWindowAdapter InfoWindowAdapter { get; private set; }

        public bool SetIndoorEnabled(bool enabled)
        {
            IsIndoorEnabled = enabled;
            return true;
        }

        /// <summary>
        /// Padding is ignored, so it never affects the camera or the visible region.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;

        // The map has nothing to render, so it counts as loaded right after the callback is set.
        public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
        {
            if (callback != null)
            {
                UiLoop.Post(callback.OnMapLoaded);
            }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + markerCount++, options);
            Markers.Add(marker);
            return marker;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(this, options);
            Circles.Add(circle);
            return circle;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        public void Clear()
        {
            Markers.Clear();
            Circles.Clear();
            Polylines.Clear();
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
            CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
        }

        /// <summary>
        /// The camera jumps at once and CameraChange fires before this returns, whereas the library
        /// animates the move over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public void StopAnimation() { }

        public sealed class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }

            public LatLng Point { get; }
        }

        public sealed class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }

        public sealed class MarkerDragStartEventArgs : EventArgs
        {
            public MarkerDragStartEventArgs(Marker marker) { Marker = marker; }

            public Marker Marker { get; }
        }

        public sealed class MarkerDragEventArgs : EventArgs
        {
            public MarkerDragEventArgs(Marker marker) { Marker = marker; }

            public Marker Marker { get; }
        }

        public sealed class MarkerDragEndEventArgs : EventArgs
        {
            public MarkerDragEndEventArgs(Marker marker) { Marker = marker; }

            public Marker Marker { get; }
        }

        public sealed class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) { Position = position; }

            public CameraPosition Position { get; }
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; }
        public bool CompassEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool TiltGesturesEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public sealed class Projection : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Projection(GoogleMap map) { this.map = map; }

        // The visible span halves with each zoom level, from the whole world at zoom 0.
        public VisibleRegion VisibleRegion
        {
            get
            {
                var camera = map.CameraPosition;
                // The region comes from the camera alone, not from the view's size or a real
                // projection: at zoom 1 the span is 180, giving 180 degrees of longitude and 90 of
                // latitude around the target.
                double span = 360.0 / Math.Pow(2, camera.Zoom);
                var target = camera.Target;
                return new VisibleRegion(new LatLngBounds(
                    new LatLng(Math.Max(-90, target.Latitude - span / 4), target.Longitude - span / 2),
                    new LatLng(Math.Min(90, target.Latitude + span / 4), target.Longitude + span / 2)));
            }
        }
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(_ => cameraPosition);

        // Centres on the bounds with the zoom at which their wider side fills the map.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(current =>
        {
            // The padding argument is ignored, and the zoom comes only from the bounds, not from
            // the map's size.
            double span = Math.Max(bounds.Northeast.Longitude - bounds.Southwest.Longitude, 2 * (bounds.Northeast.Latitude - bounds.Southwest.Latitude));
            float zoom = (float)Math.Clamp(Math.Log2(360.0 / Math.Max(span, 1e-6)), 2, 21);
            return new CameraPosition(bounds.Center, zoom, 0f, 0f);
        });
    }

    // The map's view: an empty frame where the map would be drawn.
    [Register("com/google/android/gms/maps/MapFragment")]
    public class MapFragment : Android.App.Fragment
    {
        private GoogleMap map;

        public MapFragment() { }

        protected MapFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new Android.Widget.FrameLayout(inflater.Context);

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap();
            UiLoop.Post(() => callback.OnMapReady(map));
        }
    }

    [Register("com/google/android/gms/maps/SupportMapFragment")]
    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        private GoogleMap map;

        public SupportMapFragment() { }

        protected SupportMapFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new Android.Widget.FrameLayout(inflater.Context);

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap();
            UiLoop.Post(() => callback.OnMapReady(map));
        }
    }
}
