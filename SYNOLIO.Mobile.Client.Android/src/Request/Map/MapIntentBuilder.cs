/*
 * Base for builders that turn a destination into a map app intent, holding the coordinate query
 * that subclasses fold into their Build result.
 */
using Android.Content;
using SYNOLIO.Mobile.Client.Request.Map;
using System;
using System.Globalization;

namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public abstract class MapIntentBuilder
    {
        protected string LocationQuery { get; private set; } = string.Empty;

        protected MapIntentBuilder()
        {
        }

        public abstract Intent Build();

        public MapIntentBuilder AddLocation(NavigationRequestOptions navigationRequest)
        {
            if (navigationRequest.DestinationLatitude.HasValue)
            {
                if (navigationRequest.DestinationLongitude.HasValue)
                {
                    // InvariantCulture keeps a dot as the decimal separator, so 52.37 and 4.89
                    // give "52.37,4.89" on any locale; if either coordinate is missing, the query
                    // keeps its earlier value.
                    LocationQuery = String.Format(CultureInfo.InvariantCulture, "{0},{1}",
                        navigationRequest.DestinationLatitude, navigationRequest.DestinationLongitude);
                }
            }

            return this;
        }
    }
}
