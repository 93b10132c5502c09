/*
 * Opens Google Maps Street View at a destination coordinate, using an Android Activity passed in
 * as the owner. RequestLocationView runs RequestLocation synchronously and then invokes the
 * optional callback, so any exception thrown while launching skips the callback. RequestLocation
 * checks the owner and builds a "latitude,longitude" string. It then confirms that the maps
 * package is installed and enabled before it starts the Street View intent. Failures are broadcast
 * and rethrown as MapsException with a localized message.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Map;
using Android.App;
using Android.Content;
using Android.Content.PM;
using System;
using Random = System.Random;

namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public class LocationViewRequestAgent : RequestAgent<LocationViewRequest>, ILocationViewRequestAgent
    {
        public LocationViewRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void RequestLocationView(object owner, NavigationRequestOptions options, Action callback)
        {
            RequestLocation(owner, options);

            //
            // Fire the callback.
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        private void RequestLocation(object sender, NavigationRequestOptions options)
        {
            // The owner must be an Activity because it supplies the PackageManager, the Resources
            // and StartActivityForResult; any other object is broadcast and then thrown.
            var activity = sender as Activity;
            if (activity == null)
            {
                Broadcast(new NotificationMessage("RequestLocation was called without a valid context which must be an Android Activity!"));
                throw new Exception("RequestLocationwas called without a valid context which must be an Android Activity!");
            }

            // Request codes must fit in 16 bits; Next(Int16.MaxValue) gives 0 to 32766.
            var requestCode = new Random().Next(Int16.MaxValue);
            // latLong stays empty unless both coordinates have values; for example, latitude 52.1
            // and longitude 4.3 give "52.1,4.3".
            var latLong = string.Empty;
            if (options.DestinationLatitude.HasValue)
            {
                if (options.DestinationLongitude.HasValue)
                {
                    latLong = string.Format("{0},{1}", options.DestinationLatitude, options.DestinationLongitude);
                }
            }
            // With a null PackageManager nothing is launched and no error is raised, so the
            // caller's callback still runs.
            var packageManager = activity.PackageManager;
            if (packageManager != null)
            {
                try
                {
                    var mapPackageName = "com.google.android.apps.maps";
                    // GetApplicationInfo throws NameNotFoundException when the package is not
                    // installed, which the catch below handles.
                    var applicationInfo = packageManager.GetApplicationInfo(mapPackageName, 0);
                    if (applicationInfo.Enabled)
                    {
                        // cbll carries latitude,longitude; if latLong is empty the URI simply ends
                        // with "cbll=".
                        var intentUri = global::Android.Net.Uri.Parse("google.streetview:cbll=" + latLong);
                        var intent = new Intent(Intent.ActionView, intentUri);
                        // Pinning the package sends the intent straight to the maps app instead of
                        // letting another handler pick it up.
                        intent.SetPackage(mapPackageName);
                        activity.StartActivityForResult(intent, requestCode);
                    }
                    else
                    {
                        // A disabled maps app raises MapsException, which is not a
                        // NameNotFoundException and so passes out of the catch unchanged.
                        throw new MapsException(activity.Resources.GetString(Resource.String.StreetViewUnavailable));
                    }
                }
                catch (PackageManager.NameNotFoundException e)
                {
                    // A missing app is broadcast with the original exception and then reported as
                    // the same MapsException as a disabled one, so callers handle a single type.
                    Broadcast(new NotificationMessage(e, "RequestLocation"));
                    throw new MapsException(activity.Resources.GetString(Resource.String.StreetViewUnavailable));
                }
            }
        }
    }
}
