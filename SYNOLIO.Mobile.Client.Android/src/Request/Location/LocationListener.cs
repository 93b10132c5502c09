/*
 * Holds a single attached callback and its filter for updates that carry no location.
 */
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    public class LocationListener
    {
        public Action<SYNOLIO.Mobile.Client.Request.Location.Location> OnLocationChangedCallback { get; set; }

        public bool CallbackValidLocationOnly { get; set; }
    }
}
