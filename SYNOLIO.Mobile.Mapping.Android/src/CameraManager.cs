/*
 * Moves a GoogleMap camera in three ways: fitting a set of points, jumping to a stored default
 * position, or going to an explicit target, zoom, bearing and tilt. Each path builds a
 * CameraUpdate and then either animates or moves to it. The builder, position and update wrappers
 * are disposed once that call is made. The default position lives in mutable fields that
 * SetDefaults replaces and ZoomToDefaults reads, and Dispose releases the stored default target.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;

namespace SYNOLIO.Mobile.Mapping.Android;

internal class CameraManager : IDisposable
{
    private readonly GoogleMap _map;
    /// <summary>
    /// Starting default camera target. SetDefaults may replace it, and Dispose releases whichever
    /// LatLng is stored here at that time, including one a caller passed in.
    /// </summary>
    private LatLng _defaultTarget = new LatLng(28.946451, -36.015625);
    private float _defaultZoom = 5.0f;
    private float _defaultBearing = 0;
    private float _defaultTilt = 0;

    /// <summary>
    /// Zoom used when ZoomToBounds gets exactly one point, since a single point gives no area to
    /// fit.
    /// </summary>
    private readonly float _singlePointMaxZoom = 16;

    private bool disposed;

    public CameraManager(GoogleMap gmap)
    {
        _map = gmap;
    }

    public void ZoomToBounds(IList<LatLng> points, int padding, bool animate)
    {
        // Two or more points are fitted by their bounding box plus padding. One point falls back
        // to SetCamera with zero bearing and tilt. An empty list leaves the camera as it is.
        if (points.Count > 1)
        {
            using (var builder = new LatLngBounds.Builder())
            {
                foreach (LatLng point in points)
                    builder.Include(point);

                using (LatLngBounds bounds = builder.Build())
                using (CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, padding))
                {
                    if (animate)
                        _map.AnimateCamera(cameraUpdate);

                    else
                        _map.MoveCamera(cameraUpdate);
                }
            }
        }
        else if (points.Count == 1)
            SetCamera(points[0], _singlePointMaxZoom, 0, 0, animate);
    }

    public void ZoomToDefaults(bool isAnimated)
    {
        using (CameraPosition.Builder cameraPositionBuilder = CameraPosition.InvokeBuilder())
        {
            cameraPositionBuilder.Target(_defaultTarget);
            cameraPositionBuilder.Zoom(_defaultZoom);
            cameraPositionBuilder.Bearing(_defaultBearing);
            cameraPositionBuilder.Tilt(_defaultTilt);

            using (CameraPosition cameraPosition = cameraPositionBuilder.Build())
            using (CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition))
            {
                if (isAnimated)
                    _map.AnimateCamera(cameraUpdate);

                else
                    _map.MoveCamera(cameraUpdate);
            }
        }
    }

    public void SetDefaults(LatLng target, float zoom, float bearing, float tilt)
    {
        _defaultTarget = target;
        _defaultZoom = zoom;
        _defaultBearing = bearing;
        _defaultTilt = tilt;
    }

    public void SetCamera(LatLng target, float zoom, float bearing, float tilt, bool isAnimated)
    {
        using (CameraPosition.Builder cameraPositionBuilder = CameraPosition.InvokeBuilder())
        {
            cameraPositionBuilder.Target(target);
            cameraPositionBuilder.Zoom(zoom);
            cameraPositionBuilder.Bearing(bearing);
            cameraPositionBuilder.Tilt(tilt);

            using (CameraPosition cameraPosition = cameraPositionBuilder.Build())
            using (CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition))
            {
                if (isAnimated)
                    _map.AnimateCamera(cameraUpdate);

                else
                    _map.MoveCamera(cameraUpdate);
            }
        }
    }

    public void Dispose()
    {
        // Guards against a second Dispose releasing the default target twice.
        if (disposed)
            return;

        _defaultTarget.Dispose();

        disposed = true;
    }
}
