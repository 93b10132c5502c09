/*
 * Starts turn-by-turn navigation in an external maps app from an Android Activity passed in as the
 * owner. RequestNavigation calls StartNavigation synchronously and then invokes the optional
 * callback, so a thrown exception skips it. StartNavigation chooses an intent builder from the
 * requested map provider and starts the built intent for a result.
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
    public class TurnByTurnNavigationRequestAgent : RequestAgent<NavigationRequest>, ITurnByTurnNavigationRequestAgent
    {
        public TurnByTurnNavigationRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void RequestNavigation(object owner, NavigationRequestOptions options, Action callback)
        {
            StartNavigation(owner, options);

            //
            // Fire the callback.
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        private void StartNavigation(object sender, NavigationRequestOptions options)
        {
            var activity = sender as Activity;
            // The owner must be an Activity to provide the PackageManager, the Resources and
            // StartActivityForResult.
            if (activity == null)
            {
                Broadcast(new NotificationMessage("RequestNavigation was called without a valid context which must be an Android Activity!"));
                throw new Exception("RequestNavigation was called without a valid context which must be an Android Activity!");
            }

            // Request codes must fit in 16 bits; Next(Int16.MaxValue) gives 0 to 32766.
            var requestCode = new Random().Next(Int16.MaxValue);
            // When the PackageManager is null, nothing is started and no error is raised.
            var packageManager = activity.PackageManager;
            if (packageManager != null)
            {
                try
                {
                    // Only the GoogleMaps provider uses the Google builder; every other provider
                    // value falls to the HERE builder. The cast gives both branches the common
                    // MapIntentBuilder type.
                    var mapIntentBuilder = options.MapProvider != Entity.Mapping.TurnByTurnMapProvider.GoogleMaps
                        ? (MapIntentBuilder)new HereMapsIntentBuilder(options)
                        : new GoogleMapsIntentBuilder(options);
                    activity.StartActivityForResult(mapIntentBuilder.Build(), requestCode);
                }
                catch (PackageManager.NameNotFoundException e)
                {
                    // A NameNotFoundException raised while building or starting the intent is
                    // broadcast and then replaced by a MapsException with a localized message.
                    Broadcast(new NotificationMessage(e, "StartNavigation"));
                    throw new MapsException(activity.Resources.GetString(Resource.String.TurnByTurnNavigationUnavailable));
                }
            }
        }
    }
}
