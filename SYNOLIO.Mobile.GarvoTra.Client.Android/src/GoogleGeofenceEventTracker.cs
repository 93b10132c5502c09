/*
 * Keeps the device's Play services geofences in line with a list of site metadata and routes their
 * transitions to GeofenceEventIntentService. The tracker mirrors what it has registered in
 * currentGeofences, diffs each new list against it by Id and SiteKind, and registers or removes
 * only the difference. Every registration uses the same broadcast PendingIntent, whose JSON extra
 * carries the whole tracked list so the receiver can match a triggering geofence id to its
 * metadata. ClearGeofence removes everything and resets the receiver's enter cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.OS;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class GoogleGeofenceEventTracker
    {
        private readonly Activity context;
        private readonly IGeofencingClient client;
        /// <summary>
        /// Mirror of registered geofences; its serialized form is the GeofenceData extra the
        /// receiver reads.
        /// </summary>
        private readonly List<GeofenceEventMetadata> currentGeofences = new List<GeofenceEventMetadata>();
        private int defaultDwellSeconds;
        public GeofenceCurrentTask CurrentGeofenceTask { get; set; }

        public GoogleGeofenceEventTracker(Activity context, int defaultDwellSeconds)
        {
            this.context = context;
            this.defaultDwellSeconds = defaultDwellSeconds;
            client = LocationServices.GetGeofencingClient(context);
        }

        /// <summary>
        /// Example: tracked {A, B} and a new list {B, C} remove A and insert C, leaving B
        /// registered. An id whose SiteKind changed is removed and inserted again.
        /// </summary>
        public void RefreshGeofenceData(List<GeofenceEventMetadata> metadata)
        {
            // Remove any geofence 
            var remove = currentGeofences.Where(p => !metadata.Any(q => q.Id == p.Id && q.SiteKind == p.SiteKind)).ToList();
            RemoveGeofence(remove);

            // Add new geofences in metadata that are not currently tracked.
            var insert = metadata.Where(p => !currentGeofences.Any(q => q.Id == p.Id && q.SiteKind == p.SiteKind)).ToList();
            InsertGeofence(insert);
        }

        public void InsertGeofence(List<GeofenceEventMetadata> metadata)
        {
            List<IGeofence> geoList = metadata.Select(CreateGeofence).ToList();

            if (geoList.Count > 0)
            {
                // Added before the PendingIntent is built, so the serialized list includes the new
                // geofences. With request code 0 and UpdateCurrent, the one PendingIntent has its
                // extras replaced, so every registered geofence delivers the latest list.
                currentGeofences.AddRange(metadata);

                // When the activity implements IOnCompleteListener it is told when the Play
                // services task finishes; otherwise the result is not observed.
                var listener = context as IOnCompleteListener;
                if (listener != null)
                {
                    client.AddGeofences(GetGeofencingRequest(geoList), GetGeofencePendingIntent()).AddOnCompleteListener(listener);
                }
                else
                {
                    client.AddGeofences(GetGeofencingRequest(geoList), GetGeofencePendingIntent());
                }
            }
        }

        public void RemoveGeofence(GeofenceEventMetadata metadata)
        {
            RemoveGeofence(new List<GeofenceEventMetadata>() {metadata});
        }

        public void RemoveGeofence(List<GeofenceEventMetadata> metadata)
        {
            // Removal from the mirror uses the list's equality check; RefreshGeofenceData passes
            // objects taken from currentGeofences itself, so they match. Play services removal
            // then goes by request id.
            currentGeofences.RemoveAll(p => metadata.Contains(p));
            var strList = metadata.Select(p => p.Id).ToList();
            if (strList.Count > 0)
            {
                var listener = context as IOnCompleteListener;
                if (listener != null)
                {
                    client.RemoveGeofences(strList).AddOnCompleteListener(listener);
                }
                else
                {
                   client.RemoveGeofences(strList);
                }
            }
        }

        public void ClearGeofence()
        {
            currentGeofences.Clear();

            Intent intent = new Intent(context, typeof(GeofenceEventIntentService));
            PendingIntent pendingIntent;
            // API 31 and above require a mutability flag, and Mutable lets Play services add the
            // event data the receiver reads. The extra is left out because extras do not take part
            // in PendingIntent matching, so this intent still finds the one used for registration.
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent);
            }
            else
            {
                pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.UpdateCurrent);

            }
            client.RemoveGeofences(pendingIntent);
            GeofenceEventIntentService.ClearCache();
        }

        private PendingIntent GetGeofencePendingIntent()
        {
            Intent intent = new Intent(context, typeof(GeofenceEventIntentService));
            string jsonString = JsonConvert.SerializeObject(currentGeofences);
            intent.PutExtra("GeofenceData", jsonString);
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent);
            }

            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.UpdateCurrent);
        }

        private GeofencingRequest GetGeofencingRequest(List<IGeofence> geofences)
        {
            GeofencingRequest.Builder builder = new GeofencingRequest.Builder();
            // The INITIAL_TRIGGER_ENTER flag indicates that geofencing service should trigger a
            // GEOFENCE_TRANSITION_ENTER notification when the geofence is added and if the device
            // is already inside that geofence.
            builder.SetInitialTrigger(GeofencingRequest.InitialTriggerEnter | GeofencingRequest.InitialTriggerDwell);
            // Add the geofences to be monitored by geofencing service.
            builder.AddGeofences(geofences);

            // Return a GeofencingRequest.
            return builder.Build();
        }

        private IGeofence CreateGeofence(GeofenceEventMetadata data)
        {
            // The request id is the metadata Id the receiver looks up; the loitering delay is in
            // milliseconds, e.g. 60 dwell seconds give 60000.
            return new GeofenceBuilder().SetRequestId(data.Id).SetCircularRegion(data.Latitude, data.Longitude, (float)data.Radius).SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit | Geofence.GeofenceTransitionDwell).SetExpirationDuration(Geofence.NeverExpire).SetLoiteringDelay(defaultDwellSeconds * 1000).Build();
        }
    }
}
