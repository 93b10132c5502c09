/*
 * Builds an Android view intent for a HERE share URL, in one of two modes fixed at construction: a
 * location with optional vehicle dimensions, or an activation key. The navigation-request
 * constructor fills the location and vehicle data at once. The type-only constructor needs
 * AddActivationKey before Build, or the key stays empty. Build picks the template by IntentType
 * and formats it with only that mode's state.
 */
using Android.Content;
using SYNOLIO.Mobile.Client.Request.Map;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.Client.Android.Request.Map
{
    public class HereMapsIntentBuilder : MapIntentBuilder
    {
        /// <summary>
        /// Location mode gives g/mylocation/{lat,lon}?m=tr&amp;t=normal plus any vehicle
        /// parameters; activation mode gives a/{key}.
        /// </summary>
        private const string HereWeGoUrl = "https://share.here.com/";
        /// <summary>
        /// {0} receives LocationQuery from the base class and {1} receives vehicleQuery, which is
        /// empty or begins with an ampersand, so it appends directly after t=normal.
        /// </summary>
        private const string LocationParams = "g/mylocation/{0}?m=tr&t=normal{1}";
        private const string ActivationParams = "a/{0}";

        public HereMapsIntentType IntentType { get; }

        //Defaults
        private string vehicleQuery = string.Empty;
        private string activationKey = string.Empty;

        public HereMapsIntentBuilder(HereMapsIntentType intentType)
        {
            IntentType = intentType;
        }

        public HereMapsIntentBuilder(NavigationRequestOptions navigationRequest)
        {
            // This constructor always produces a location intent; the activation key is used only
            // with the HereMapsIntentType constructor.
            IntentType = HereMapsIntentType.Location;
            AddLocation(navigationRequest);
            AddVehicle(navigationRequest.Vehicle);
        }

        /// <summary>
        /// Returns the builder for chaining. Build reads the key only when IntentType is
        /// Activation.
        /// </summary>
        public MapIntentBuilder AddActivationKey(string key)
        {
            activationKey = key;
            return this;
        }

        private MapIntentBuilder AddVehicle(Mobile.Entity.BaseVehicleEntity vehicle)
        {
            if (vehicle != null && vehicle.VehicleRoutingProfile != null)
            {
                // Height, length and width are converted with ToCm, while weight is passed through
                // unconverted.
                vehicleQuery = $"&vdh={vehicle.VehicleRoutingProfile.Height.ToCm()}&vdl={vehicle.VehicleRoutingProfile.Length.ToCm()}&vdw={vehicle.VehicleRoutingProfile.Width.ToCm()}&vw={vehicle.VehicleRoutingProfile.Weight}";
            }

            return this;
        }

        public override Intent Build()
        {
            // For example, Activation with key k gives the base URL followed by a/k.
            var url = HereWeGoUrl + (IntentType == HereMapsIntentType.Location ? LocationParams : ActivationParams);

            global::Android.Net.Uri uri = IntentType == HereMapsIntentType.Location ?
                global::Android.Net.Uri.Parse(string.Format(url, LocationQuery, vehicleQuery))
                : global::Android.Net.Uri.Parse(string.Format(url, activationKey));

            // ActionView hands the URI to whichever app the system resolves for it.
            return new Intent(Intent.ActionView, uri);
        }
    }
}
