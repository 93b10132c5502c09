/*
 * Builds an Android view intent that opens Google Maps navigation to a destination from a
 * NavigationRequestOptions. The constructor fills the inherited coordinate query first and the
 * address query second, and Build appends both to the navigation scheme and pins the intent to the
 * Google Maps package.
 */
using Android.App;
using Android.Content;
using SYNOLIO.Mobile.Client.Request.Map;
using SYNOLIO.Mobile.Client.Utils;

namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public class GoogleMapsIntentBuilder : MapIntentBuilder
    {
        private const string GoogleMapsNavigationUri = "google.navigation:q=";
        private const string GoogleMapsPackageName = "com.google.android.apps.maps";

        private string addressQuery = string.Empty;

        public GoogleMapsIntentBuilder(NavigationRequestOptions navigationRequest)
        {
            AddLocation(navigationRequest);
            AddAddress(navigationRequest);
        }

        /// <summary>
        /// Replaces any earlier address query, joining the street address and postcode with a comma
        /// separator.
        /// </summary>
        public MapIntentBuilder AddAddress(NavigationRequestOptions navigationRequest)
        {
            addressQuery = new[]
                {
                    navigationRequest.DestinationAddress,
                    navigationRequest.DestinationPostcode
                }
                .ConcatIfNotNull(", ");
            return this;
        }

        public override Intent Build()
        {
            var query = new[] { LocationQuery, addressQuery }.ConcatIfNotNull("&");

            Intent googleMapsIntent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(GoogleMapsNavigationUri + query));
            // Setting the package limits resolution to the Google Maps app, so no other map or
            // browser app can take the intent.
            googleMapsIntent.SetPackage(GoogleMapsPackageName);

            return googleMapsIntent;
        }
    }
}
