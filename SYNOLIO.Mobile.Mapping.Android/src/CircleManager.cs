/*
 * Keeps Google Maps circles in step with domain Circle objects through a concurrent dictionary
 * that maps each domain circle to the native circle drawn for it. AddCircle draws a new native
 * circle or, if the domain circle is already known, hands off to UpdateCircle, which copies
 * position, radius, colors, stroke and z-index onto the existing one. Hide and Show only flip
 * visibility and keep the entry. RemoveCircle and RemoveAll take circles off the map, dispose them
 * and drop their entries. Colors come from ColorHelper, with the domain Opacity supplying the
 * alpha for both fill and stroke.
 */
using System.Collections.Concurrent;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Mapping.Android;

internal class CircleManager : IDisposable
{
    private GoogleMap _map;
    private bool disposed;
    /// <summary>
    /// Lookups use the domain Circle type's own equality and hash code, so two domain objects that
    /// compare equal share one native circle.
    /// </summary>
    private ConcurrentDictionary<SYNOLIO.Mobile.Entity.Mapping.Circle, global::Android.Gms.Maps.Model.Circle> _circlesLookup = new ConcurrentDictionary<SYNOLIO.Mobile.Entity.Mapping.Circle, global::Android.Gms.Maps.Model.Circle>();

    public CircleManager(GoogleMap gmap)
    {
        _map = gmap;
    }

    private void AddToDictionary(SYNOLIO.Mobile.Entity.Mapping.Circle domainCircle, global::Android.Gms.Maps.Model.Circle gmapCircle)
    {
        _circlesLookup.TryAdd(domainCircle, gmapCircle);
    }

    /// <summary>
    /// Only drops the entry; the caller removes and disposes the native circle beforehand.
    /// </summary>
    private void RemoveFromDictionary(SYNOLIO.Mobile.Entity.Mapping.Circle domainCircle)
    {
        if (_circlesLookup.ContainsKey(domainCircle))
        {
            global::Android.Gms.Maps.Model.Circle gmapCircle;
            _circlesLookup.TryRemove(domainCircle, out gmapCircle);
        }
    }

    public void AddCircle(SYNOLIO.Mobile.Entity.Mapping.Circle circle)
    {
        // AddCircle and UpdateCircle call each other only when the key check sends the callee to
        // its other branch. So when nothing changes the dictionary in between, the hand-off ends
        // after one hop.
        if (!_circlesLookup.ContainsKey(circle))
        {
            using (var circleOptions = new CircleOptions())
            {
                using (LatLng center = new LatLng(circle.Position.Lat, circle.Position.Lng))
                {
                    circleOptions.InvokeCenter(center);
                    circleOptions.InvokeRadius(circle.Radius);
                    Color strokeColor = ColorHelper.GetAndroidColor(circle.StrokeColor);
                    Color fillColor = ColorHelper.GetAndroidColor(circle.FillColor);
                    // Opacity is scaled to an alpha byte; for example 0.5 gives (int)127.5 = 127.
                    // Only the red, green and blue of the palette color are kept, and the same
                    // alpha is used for the stroke below.
                    circleOptions.InvokeFillColor((int) Color.Argb((int) (circle.Opacity * 255), fillColor.R,
                        fillColor.G, fillColor.B));
                    circleOptions.InvokeStrokeColor((int) Color.Argb((int) (circle.Opacity * 255), strokeColor.R,
                        strokeColor.G, strokeColor.B));
                    circleOptions.InvokeStrokeWidth(circle.StrokeWidth);
                    circleOptions.InvokeZIndex(circle.ZIndex);

                    global::Android.Gms.Maps.Model.Circle gmap_circle = _map.AddCircle(circleOptions);
                    AddToDictionary(circle, gmap_circle);
                }
            }
        }
        else
        {
            UpdateCircle(circle);
        }
    }

    public void UpdateCircle(SYNOLIO.Mobile.Entity.Mapping.Circle circle)
    {
        if (_circlesLookup.ContainsKey(circle))
        {
            global::Android.Gms.Maps.Model.Circle gmap_circle = _circlesLookup[circle];

            // Releases the managed wrapper of the current center before a new LatLng is assigned.
            gmap_circle.Center?.Dispose();
            gmap_circle.Center = new LatLng(circle.Position.Lat, circle.Position.Lng);
            gmap_circle.Radius = circle.Radius;
            Color strokeColor = ColorHelper.GetAndroidColor(circle.StrokeColor);
            Color fillColor = ColorHelper.GetAndroidColor(circle.FillColor);
            gmap_circle.FillColor = (int) Color.Argb((int) (circle.Opacity * 255), fillColor.R, fillColor.G,
                fillColor.B);
            gmap_circle.StrokeColor = (int) Color.Argb((int) (circle.Opacity * 255), strokeColor.R, strokeColor.G,
                strokeColor.B);
            gmap_circle.StrokeWidth = circle.StrokeWidth;
            gmap_circle.ZIndex = circle.ZIndex;
        }
        else
        {
            AddCircle(circle);
        }
    }

    public void RemoveCircle(SYNOLIO.Mobile.Entity.Mapping.Circle circle)
    {
        global::Android.Gms.Maps.Model.Circle gmap_circle;
        // A circle that was never added, or was already removed, is ignored.
        bool result = _circlesLookup.TryGetValue(circle, out gmap_circle);
        if (result == false)
            return;

        if (gmap_circle != null)
        {
            gmap_circle.Remove();
            gmap_circle?.Dispose();
        }

        RemoveFromDictionary(circle);
    }

    public void HideCircle(SYNOLIO.Mobile.Entity.Mapping.Circle circle)
    {
        if (_circlesLookup.ContainsKey(circle))
        {
            global::Android.Gms.Maps.Model.Circle gmap_circle;
            _circlesLookup.TryGetValue(circle, out gmap_circle);
            if (gmap_circle != null)
            {
                gmap_circle.Visible = false;
            }
        }
    }

    public void ShowCircle(SYNOLIO.Mobile.Entity.Mapping.Circle circle)
    {
        if (_circlesLookup.ContainsKey(circle))
        {
            global::Android.Gms.Maps.Model.Circle gmap_circle;
            _circlesLookup.TryGetValue(circle, out gmap_circle!);
            if (gmap_circle != null)
            {
                gmap_circle.Visible = true;
            }
        }
    }

    public void Dispose()
    {
        if (disposed)
            return;
        // RemoveAll runs once here; any later Dispose call returns early.
        RemoveAll();

        disposed = true;
    }

    public void RemoveAll()
    {
        foreach (KeyValuePair<SYNOLIO.Mobile.Entity.Mapping.Circle, global::Android.Gms.Maps.Model.Circle> entry in _circlesLookup)
        {
            entry.Value.Remove();
            entry.Value?.Dispose();
        }

        _circlesLookup.Clear();
    }
}
