/*
 * Bridges app-level IMarker objects to native Google Maps markers on Android. It adds, moves,
 * hides, shows and removes markers by MarkerId, picks each marker's icon from a drawable or a
 * rendered text bubble, and supplies info window content. Three collections hold the shared state,
 * and AddMarker and RemoveMarker keep them in step: the _markers list, a MarkerId-to-native lookup
 * and a native-to-IMarker lookup. Map click and drag events are turned back into IMarker events by
 * finding the native marker's Id in _markers and then its IMarker. Dragging also writes the new
 * position into that IMarker. The constructor registers the instance as the map's info window
 * adapter, so the map calls GetInfoContents and GetInfoWindow itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Entity.Mapping;
using Object = Java.Lang.Object;
using Bitmap = Android.Graphics.Bitmap;
using AndroidX.Core.Content;
using MarkerOptions = SYNOLIO.Mobile.Entity.Mapping.MarkerOptions;

namespace SYNOLIO.Mobile.Mapping.Android
{
    using Marker = global::Android.Gms.Maps.Model.Marker;
    /// <summary>
    /// Derives from Java.Lang.Object so it can be handed to the native map as an
    /// IInfoWindowAdapter. One instance is bound to one GoogleMap for its whole life.
    /// </summary>
    internal class MarkerManager : Object, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// Raised only for markers added through AddMarker. Taps on markers this class does not
        /// track are not forwarded.
        /// </summary>
        public event EventHandler<IMarker> MarkerClick;
        /// <summary>
        /// Each drag event is raised after the IMarker's MapCoordinate already holds the marker's
        /// current position, so handlers can read it directly.
        /// </summary>
        public event EventHandler<IMarker> MarkerDragStart;
        public event EventHandler<IMarker> MarkerDragging;
        public event EventHandler<IMarker> MarkerDragEnd;

        private readonly GoogleMap _map;
        private readonly Context _context;

        /// <summary>
        /// Ordered list of every native marker currently added to the map. Event lookups and
        /// Dispose iterate it.
        /// </summary>
        private readonly IList<Marker> _markers = new List<Marker>();
        /// <summary>
        /// Keyed by IMarker.MarkerId. Dictionary.Add rejects duplicates, so each MarkerId maps to
        /// at most one native marker.
        /// </summary>
        private readonly Dictionary<string, Marker> _markerLookup = new Dictionary<string, Marker>();
        /// <summary>
        /// Reverse of _markerLookup, keyed by the native marker instance that _map.AddMarker
        /// returned. It holds the same markers as _markers.
        /// </summary>
        private readonly Dictionary<Marker, IMarker> _iMarkerLookup = new Dictionary<Marker, IMarker>();

        /// <summary>
        /// Hooks all four marker events and the info window adapter immediately. Markers added
        /// later need no further wiring.
        /// </summary>
        public MarkerManager(GoogleMap gmap, Context context)
        {
            _map = gmap;
            _context = context;
            _map.SetInfoWindowAdapter(this);
            _map.MarkerClick += OnMarkerClicked;
            _map.MarkerDragStart += OnMarkerDragStart;
            _map.MarkerDrag += OnMarkerDragging;
            _map.MarkerDragEnd += OnMarkerDragEnd;
        }

        /// <summary>
        /// Resolves the tapped native marker to its IMarker before raising MarkerClick. Untracked
        /// markers are ignored.
        /// </summary>
        private void OnMarkerClicked(object sender, GoogleMap.MarkerClickEventArgs args)
        {
            if (MarkerClick != null)
            {
                var iMarker = GetIMarkerFromMarkerId(args.Marker.Id);
                if (iMarker != null)
                {
                    MarkerClick(sender, iMarker);
                }
            }

            // Leaving Handled false keeps the map's default tap behavior: it centers the camera on
            // the marker and shows its info window.
            args.Handled = false;
        }

        /// <summary>
        /// The drag handlers share one pattern. They copy the native position into the IMarker's
        /// existing MapCoordinate object in place, then raise the matching event. A marker without
        /// an IMarker is skipped silently.
        /// </summary>
        private void OnMarkerDragStart(object sender, GoogleMap.MarkerDragStartEventArgs args)
        {
            var iMarker = GetIMarkerFromMarkerId(args.Marker.Id);
            if (iMarker != null)
            {
                iMarker.MapCoordinate.Lat = args.Marker.Position.Latitude;
                iMarker.MapCoordinate.Lng = args.Marker.Position.Longitude;
                MarkerDragStart?.Invoke(sender, iMarker);
            }
        }

        private void OnMarkerDragging(object sender, GoogleMap.MarkerDragEventArgs args)
        {
            var iMarker = GetIMarkerFromMarkerId(args.Marker.Id);
            if (iMarker != null)
            {
                iMarker.MapCoordinate.Lat = args.Marker.Position.Latitude;
                iMarker.MapCoordinate.Lng = args.Marker.Position.Longitude;
                MarkerDragging?.Invoke(sender, iMarker);
            }
        }

        private void OnMarkerDragEnd(object sender, GoogleMap.MarkerDragEndEventArgs args)
        {
            var iMarker = GetIMarkerFromMarkerId(args.Marker.Id);
            if (iMarker != null)
            {
                iMarker.MapCoordinate.Lat = args.Marker.Position.Latitude;
                iMarker.MapCoordinate.Lng = args.Marker.Position.Longitude;
                MarkerDragEnd?.Invoke(sender, iMarker);
            }
        }

        /// <summary>
        /// Must be paired with adding to _markers. AddMarker calls it only after checking that
        /// MarkerId is not already a key, so the Add calls cannot hit a duplicate.
        /// </summary>
        private void AddToDictionaries(IMarker imarker, Marker marker)
        {
            _markerLookup.Add(imarker.MarkerId, marker);
            _iMarkerLookup.Add(marker, imarker);
        }

        /// <summary>
        /// Removing a missing key is a no-op for Dictionary, so calling this for an already-removed
        /// marker does not throw.
        /// </summary>
        private void RemoveFromDictionaries(IMarker imarker, Marker marker)
        {
            _markerLookup.Remove(imarker.MarkerId);
            _iMarkerLookup.Remove(marker);
        }

        /// <summary>
        /// Does a linear search of _markers by native Id string, then uses the matching stored
        /// instance as the key into _iMarkerLookup. The event's own marker instance is never used
        /// as the key. Returns null when no tracked marker has that Id.
        /// </summary>
        private IMarker GetIMarkerFromMarkerId(string id)
        {
            var marker = _markers.FirstOrDefault(x => x.Id == id);
            if (marker != null && _iMarkerLookup.ContainsKey(marker))
            {
                return _iMarkerLookup[marker];
            }

            return null;
        }

        /// <summary>
        /// A null IMarker or null MarkerId is a no-op. An already-known MarkerId is routed to
        /// UpdateMarker, which changes only the position. Otherwise native marker options are built
        /// from the IMarker's coordinate, draggability, title, alpha and icon, and added to the
        /// map.
        /// </summary>
        public void AddMarker(IMarker markerInfo)
        {
            if (markerInfo?.MarkerId == null)
                return;

            if (!_markerLookup.ContainsKey(markerInfo.MarkerId))
            {
                // The managed LatLng wrapper is disposed when this block ends, after the options
                // have been built and the marker added.
                using (var latLng = new LatLng(markerInfo.MapCoordinate.Lat, markerInfo.MapCoordinate.Lng))
                {
                    var marker = new global::Android.Gms.Maps.Model.MarkerOptions()
                        .SetPosition(latLng)
                        .Draggable(markerInfo.MarkerOptions.IsDraggable)
                        .SetTitle(markerInfo.InfoWindowTitle)
                        .SetAlpha(markerInfo.MarkerOptions.Alpha);

                    // Stays null when IconType is neither Icon nor TextBubble, or when the icon
                    // lookup matches no case. In that case no icon is set and the map draws its
                    // default marker.
                    BitmapDescriptor icon = null;
                    switch (markerInfo.MarkerOptions.IconType)
                    {
                        case MarkerIconType.Icon:
                            icon = GetIconForMarker(markerInfo.MarkerOptions);
                            break;
                        case MarkerIconType.TextBubble:
                            icon = GetBitmapForTextBubble(markerInfo.MarkerOptions);
                            break;
                    }

                    if (icon != null)
                    {
                        marker.SetIcon(icon);
                        // Only the managed BitmapDescriptor wrapper is released here, after
                        // SetIcon has been called with it.
                        icon.Dispose();
                    }

                    // Planned-collection icons are anchored at their center (0.5, 0.5) rather than
                    // the map's default bottom-center anchor (0.5, 1.0). The icon therefore sits
                    // over the coordinate instead of pointing down at it.
                    if (markerInfo.MarkerOptions.Icon == MarkerIcon.PlannedCollection)
                    {
                        marker = marker.Anchor(0.5f, 0.5f);
                    }

                    // A missing map or released Java handle makes the add a silent no-op. Nothing
                    // is tracked, so a later AddMarker or UpdateMarker with the same MarkerId
                    // tries the add again.
                    if (_map != null && _map.Handle != IntPtr.Zero)
                    {
                        var newMarker = _map.AddMarker(marker);
                        _markers.Add(newMarker);
                        // The stored key is newMarker, the instance the map returned. Event
                        // handlers find it again through _markers by Id.
                        AddToDictionaries(markerInfo, newMarker);
                        marker.Dispose();
                    }
                }
            }
            else
            {
                UpdateMarker(markerInfo);
            }
        }

        /// <summary>
        /// Stops tracking the marker first, then removes it from the map, then releases its managed
        /// wrapper. Unknown or null MarkerIds do nothing.
        /// </summary>
        public void RemoveMarker(IMarker markerInfo)
        {
            Marker marker;
            if (markerInfo?.MarkerId != null && _markerLookup.TryGetValue(markerInfo.MarkerId, out marker))
            {
                _markers.Remove(marker);
                RemoveFromDictionaries(markerInfo, marker);
                marker.Remove();

                marker.Dispose();
            }
        }

        /// <summary>
        /// Releases the managed wrappers and forgets every marker, but calls no Remove, so native
        /// markers drawn on the map are not taken off it here. Afterwards AddMarker treats every
        /// MarkerId as new.
        /// </summary>
        public void InvalidateNativeMarkers()
        {
            foreach (var marker in _markers)
            {
                try
                {
                    // Each Dispose is wrapped separately, so one failing wrapper does not stop the
                    // rest. The clears below always run.
                    marker.Dispose();
                }
                catch { }
            }

            _markers.Clear();
            _markerLookup.Clear();
            _iMarkerLookup.Clear();
        }

        /// <summary>
        /// Moves an already-tracked marker to the IMarker's current coordinate. Title, icon, alpha
        /// and draggability are left unchanged. An unknown MarkerId falls through to AddMarker.
        /// That call does not come back here, because AddMarker redirects only MarkerIds that are
        /// already tracked.
        /// </summary>
        public void UpdateMarker(IMarker markerInfo)
        {
            if (markerInfo?.MarkerId == null)
            {
                return;
            }

            Marker internalMarker;
            if (_markerLookup.TryGetValue(markerInfo.MarkerId, out internalMarker))
            {
                // A tracked marker whose Java handle is zero is left untouched, and no exception
                // is raised.
                if (internalMarker.Handle != IntPtr.Zero)
                {
                    // Releases the managed wrapper of the old position before the new one is
                    // assigned.
                    if (internalMarker.Position != null)
                    {
                        internalMarker.Position.Dispose();
                    }
                    using (var latLng = new LatLng(markerInfo.MapCoordinate.Lat, markerInfo.MapCoordinate.Lng))
                    {
                        internalMarker.Position = latLng;
                    }
                }
            }
            else
            {
                AddMarker(markerInfo);
            }
        }

        /// <summary>
        /// Hides the marker without untracking it, so ShowMarker, UpdateMarker and the event
        /// lookups still find it. ShowMarker is the exact inverse.
        /// </summary>
        public void HideMarker(IMarker markerInfo)
        {
            Marker marker;
            if (markerInfo?.MarkerId != null && _markerLookup.TryGetValue(markerInfo.MarkerId, out marker))
            {
                marker.Visible = false;
            }
        }

        public void ShowMarker(IMarker markerInfo)
        {
            Marker marker;
            if (markerInfo?.MarkerId != null && _markerLookup.TryGetValue(markerInfo.MarkerId, out marker))
            {
                marker.Visible = true;
            }
        }

        /// <summary>
        /// The native call is posted to the UI thread through the Activity. If _context is not an
        /// Activity, the null-conditional skips it and nothing is shown.
        /// </summary>
        public void ShowInfoWindow(IMarker markerInfo)
        {
            Marker marker;
            if (markerInfo?.MarkerId != null && _markerLookup.TryGetValue(markerInfo.MarkerId, out marker))
            {
                (_context as global::Android.App.Activity)?.RunOnUiThread(() =>
                {
                    marker.ShowInfoWindow();
                });
            }
        }

        /// <summary>
        /// Unlike ShowInfoWindow, this runs on the calling thread.
        /// </summary>
        public void HideInfoWindow(IMarker markerInfo)
        {
            Marker marker;
            if (markerInfo?.MarkerId != null && _markerLookup.TryGetValue(markerInfo.MarkerId, out marker))
            {
                marker.HideInfoWindow();
            }
        }

        /// <summary>
        /// Returns the live internal list, not a copy. Adding to or removing from it changes what
        /// the event handlers and Dispose see.
        /// </summary>
        public IList<Marker> GetMarkers()
        {
            return _markers;
        }

        /// <summary>
        /// Keeps input order and skips null entries and MarkerIds that are not tracked. If the same
        /// MarkerId appears twice in the input, its native marker appears twice in the output. For
        /// [A, null, unknown, A] the result is [markerA, markerA].
        /// </summary>
        public IList<Marker> GetMarkers(IList<IMarker> imarkers)
        {
            var markers = new List<Marker>();
            markers.AddRange(imarkers
                .Where(imarker => imarker?.MarkerId != null && _markerLookup.TryGetValue(imarker.MarkerId, out var marker))
                .Select(imarker => _markerLookup[imarker.MarkerId]));

            return markers;
        }

        /// <summary>
        /// Chooses the drawable in two steps: first by Icon kind, then by Color. A color with no
        /// case gives null, which leads to the default map marker.
        /// </summary>
        private BitmapDescriptor GetIconForMarker(MarkerOptions markerInfo)
        {
            BitmapDescriptor icon = null;

            if (markerInfo.Icon == MarkerIcon.LiftEvent)
            {
                // Blue uses the unprefixed LiftEvent drawable, and BlueViolet uses Blue_LiftEvent.
                switch (markerInfo.Color)
                {
                    case MapColor.Blue:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.LiftEvent);
                        break;
                    case MapColor.Aqua:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Aqua_LiftEvent);
                        break;
                    case MapColor.BlueViolet:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Blue_LiftEvent);
                        break;
                    case MapColor.Brown:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Brown_LiftEvent);
                        break;
                    case MapColor.Gray:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Gray_LiftEvent);
                        break;
                    case MapColor.Green:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Green_LiftEvent);
                        break;
                    case MapColor.Maroon:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Maroon_LiftEvent);
                        break;
                    case MapColor.Orange:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Orange_LiftEvent);
                        break;
                    case MapColor.Purple:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Purple_LiftEvent);
                        break;
                    case MapColor.Red:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Red_LiftEvent);
                        break;
                    case MapColor.Yellow:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Yellow_LiftEvent);
                        break;
                }
            }
            else if (markerInfo.Icon == MarkerIcon.Vehicle)
            {
                // Both Blue and BlueViolet resolve to Blue_Vehicle here. The same pairing is used
                // in the PlannedCollection branch below.
                switch (markerInfo.Color)
                {
                    case MapColor.Blue:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Blue_Vehicle);
                        break;
                    case MapColor.Aqua:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Aqua_Vehicle);
                        break;
                    case MapColor.BlueViolet:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Blue_Vehicle);
                        break;
                    case MapColor.Brown:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Brown_Vehicle);
                        break;
                    case MapColor.Gray:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Gray_Vehicle);
                        break;
                    case MapColor.Green:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Green_Vehicle);
                        break;
                    case MapColor.Maroon:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Maroon_Vehicle);
                        break;
                    case MapColor.Orange:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Orange_Vehicle);
                        break;
                    case MapColor.Purple:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Purple_Vehicle);
                        break;
                    case MapColor.Red:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Red_Vehicle);
                        break;
                    case MapColor.Yellow:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Yellow_Vehicle);
                        break;
                }
            }
            else if (markerInfo.Icon == MarkerIcon.PlannedCollection)
            {
                switch (markerInfo.Color)
                {
                    case MapColor.Blue:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Blue_PlannedCollection);
                        break;
                    case MapColor.Aqua:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Aqua_PlannedCollection);
                        break;
                    case MapColor.BlueViolet:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Blue_PlannedCollection);
                        break;
                    case MapColor.Brown:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Brown_PlannedCollection);
                        break;
                    case MapColor.Gray:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Gray_PlannedCollection);
                        break;
                    case MapColor.Green:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Green_PlannedCollection);
                        break;
                    case MapColor.Maroon:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Maroon_PlannedCollection);
                        break;
                    case MapColor.Orange:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Orange_PlannedCollection);
                        break;
                    case MapColor.Purple:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Purple_PlannedCollection);
                        break;
                    case MapColor.Red:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Red_PlannedCollection);
                        break;
                    case MapColor.Yellow:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Yellow_PlannedCollection);
                        break;
                }
            }
            else
            {
                switch (markerInfo.Icon)
                {
                    case MarkerIcon.Dot:
                        // DefaultMarker takes a hue in degrees from 0 to 360. Dot and Common both
                        // use hue 60, which is yellow, and therefore look identical.
                        icon = BitmapDescriptorFactory.DefaultMarker(60f);
                        break;
                    case MarkerIcon.CustomerSite:
                        // Only four colors have their own customer-site drawable. Every other
                        // color, including unset values, falls to the default customerSite
                        // drawable.
                        switch (markerInfo.Color)
                        {
                            case MapColor.BlueViolet:
                                icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.customerSiteInfo);
                                break;
                            case MapColor.Red:
                                icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.customerSiteCritical);
                                break;
                            case MapColor.Orange:
                                icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.customerSiteImportant);
                                break;
                            case MapColor.Gray:
                                icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.customerSiteGray);
                                break;
                            default:
                                icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.customerSite);
                                break;
                        }
                        break;
                    case MarkerIcon.CompanySite:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.companyOutlet);
                        break;
                    case MarkerIcon.Container:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.container);
                        break;
                    case MarkerIcon.CurrentLocation:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.callout);
                        break;
                    case MarkerIcon.SupplierSite:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.supplierSite);
                        break;
                    case MarkerIcon.NestedItemCompleted:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.NestedItem_Completed);
                        break;
                    case MarkerIcon.NestedItemRejected:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.NestedItem_Rejected);
                        break;
                    case MarkerIcon.Common:
                        icon = BitmapDescriptorFactory.DefaultMarker(60f);
                        break;
                    case MarkerIcon.Other:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Other);
                        break;
                    case MarkerIcon.Toilet:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Toilet);
                        break;
                    case MarkerIcon.Refuel:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Refuel);
                        break;
                    case MarkerIcon.Coffee:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Coffee);
                        break;
                    case MarkerIcon.BreakArea:
                        icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.BreakArea);
                        break;
                }
            }

            return icon;
        }

        /// <summary>
        /// Inflates the TextBubble layout, writes IconText into its text view, then picks a
        /// background drawable and text style from Color. It then renders the view offscreen to a
        /// bitmap sized to its content and wraps that bitmap as a marker icon.
        /// </summary>
        private BitmapDescriptor GetBitmapForTextBubble(MarkerOptions markerInfo)
        {
            var textBubbleView = (ViewGroup)LayoutInflater.From(_context).Inflate(Resource.Layout.TextBubble, null);
            var textBubbleTextView = (TextView)textBubbleView.FindViewById(Resource.Id.text);
            textBubbleTextView.Text = markerInfo.IconText;

            // Defaults apply to any color not listed below: a white bubble with the light text
            // style. Blue also uses the white bubble but with dark text. Aqua and Yellow likewise
            // use dark text, and all other listed colors keep light text.
            int drawableResId = Resource.Drawable.bubblewhite;
            int style = Resource.Style.Bubble_TextAppearance_Light;
            switch (markerInfo.Color)
            {
                case MapColor.Blue:
                    drawableResId = Resource.Drawable.bubblewhite;
                    style = Resource.Style.Bubble_TextAppearance_Dark;
                    break;
                case MapColor.Aqua:
                    drawableResId = Resource.Drawable.bubbleaqua;
                    style = Resource.Style.Bubble_TextAppearance_Dark;
                    break;
                case MapColor.BlueViolet:
                    drawableResId = Resource.Drawable.bubbleblue;
                    break;
                case MapColor.Brown:
                    drawableResId = Resource.Drawable.bubblebrown;
                    break;
                case MapColor.Gray:
                    drawableResId = Resource.Drawable.bubblegray;
                    break;
                case MapColor.Green:
                    drawableResId = Resource.Drawable.bubblegreen;
                    break;
                case MapColor.Maroon:
                    drawableResId = Resource.Drawable.bubblemaroon;
                    break;
                case MapColor.Orange:
                    drawableResId = Resource.Drawable.bubbleorange;
                    break;
                case MapColor.Purple:
                    drawableResId = Resource.Drawable.bubblepurple;
                    break;
                case MapColor.Red:
                    drawableResId = Resource.Drawable.bubblered;
                    break;
                case MapColor.Yellow:
                    drawableResId = Resource.Drawable.bubbleyellow;
                    style = Resource.Style.Bubble_TextAppearance_Dark;
                    break;
            }

            textBubbleTextView.SetTextAppearance(_context, style);
            // Must be set before measuring, since the background's size and padding feed into the
            // measured width and height.
            textBubbleView.Background = ContextCompat.GetDrawable(_context, drawableResId);

            // Create an unspecified spec using the MeasureSpec class
            int measureSpecUnspecified = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

            // Measure the TextBubble with the unspecified spec and give it a size
            textBubbleView.Measure(measureSpecUnspecified, measureSpecUnspecified);
            var measuredWidth = textBubbleView.MeasuredWidth;
            var measuredHeight = textBubbleView.MeasuredHeight;
            // Layout must run after Measure and before Draw. Otherwise the view has no bounds and
            // draws nothing.
            textBubbleView.Layout(0, 0, measuredWidth, measuredHeight);

            // CreateBitmap requires both measured dimensions to be positive.
            Bitmap bitmap = Bitmap.CreateBitmap(measuredWidth, measuredHeight, Bitmap.Config.Argb8888);
            // Clears the bitmap to transparent, so any pixel the bubble does not paint stays
            // see-through on the map.
            bitmap.EraseColor(global::Android.Graphics.Color.Transparent);
            var canvas = new global::Android.Graphics.Canvas(bitmap);
            textBubbleView.Draw(canvas);
            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        /// <summary>
        /// Removes every tracked marker from the map and releases the managed wrappers. The
        /// dictionaries hold those same marker instances, which the loops below go through as well.
        /// All collections are then emptied before the base Java object is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var marker in _markers)
            {
                marker.Remove();
                marker.Dispose();
            }

            foreach (var marker in _markerLookup)
            {
                marker.Value.Dispose();
            }

            foreach (var marker in _iMarkerLookup)
            {
                marker.Key.Dispose();
            }

            _markers.Clear();
            _markerLookup.Clear();
            _iMarkerLookup.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called by the map because the constructor registered this adapter and GetInfoWindow
        /// returns null. It is matched by native Id, the same way as the event lookup. Returning
        /// null, for an untracked marker or a blank title, leaves the map to draw its default info
        /// window content.
        /// </summary>
        public View GetInfoContents(Marker m)
        {
            View infoContents = null;
            var marker = _markers.FirstOrDefault(x => x.Id == m.Id);
            if (marker != null && _iMarkerLookup.ContainsKey(marker))
            {
                var imarker = _iMarkerLookup[marker];
                if (!String.IsNullOrWhiteSpace(imarker.InfoWindowTitle))
                {
                    // The title is wrapped in strong tags and parsed as HTML. "Depot A" becomes
                    // "<strong>Depot A</strong>" and shows in bold, and any HTML markup inside a
                    // title is interpreted rather than shown literally.
                    string boldTitle = String.Format("<strong>{0}</strong>", imarker.InfoWindowTitle);
                    infoContents = LayoutInflater.From(this._context).Inflate(Resource.Layout.MarkerInfoWindow, null);
                    var headerTv = (TextView)infoContents.FindViewById(Resource.Id.InfoWindowContent);

#pragma warning disable CS0618 // Type or member is obsolete
                    headerTv.TextFormatted = global::Android.Text.Html.FromHtml(boldTitle);
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }

            return infoContents;
        }

        /// <summary>
        /// Returning null keeps the map's standard info window frame and asks GetInfoContents for
        /// what goes inside it.
        /// </summary>
        public View GetInfoWindow(Marker marker)
        {
            return null;
        }
    }
}
