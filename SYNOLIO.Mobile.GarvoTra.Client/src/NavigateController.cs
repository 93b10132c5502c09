/*
 * Shows a map guiding the vehicle to the job or disposal site given in Entity. The map is set up
 * once at initialisation. Each activation subscribes to location updates, plots the destination
 * and restores the tracking toggle, and each deactivation unsubscribes and remembers the toggle
 * the user left. Location updates move the vehicle marker, or clear it when no fix is given.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Map;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Entity;
using System;
using SYNOLIO.Location.Geography;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class NavigateController : GarvoTraBaseController<INavigateView>
    {
        /// <summary>
        /// Starts true at initialisation and carries the view's tracking state across deactivation
        /// and reactivation.
        /// </summary>
        private bool _trackingEnabled;

        public MobileEntity Entity { get; set; }

        public NavigateController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {

        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            this._trackingEnabled = true;
            View.InitialiseMap(GarvoTraConfigurationCollection.Instance.MapHostUrl,  GarvoTraConfigurationCollection.Instance.InitialZoom, GarvoTraConfigurationCollection.Instance.DefaultCentre, GarvoTraConfigurationCollection.Instance.MapDebuggingPort);
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Subscribed on each activation and removed in OnDeactivated, so handlers do not stack
            // up and the view is not updated while hidden.
            LocationManager.LocationUpdated += LocationUpdated;
            PlotDestination();
            View.TrackingEnabled = _trackingEnabled;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);

            LocationManager.LocationUpdated -= LocationUpdated;
            // Read back here so that the next activation restores the user's choice.
            _trackingEnabled = View.TrackingEnabled;
        }

        private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            if (location != null)
            {
                View.SetVehicleLocation(new Position(location.Latitude, location.Longitude), location.Bearing);
            }
            else
            {
                // A null location clears both the marker position and the bearing.
                View.SetVehicleLocation(null, null);
            }
        }

        public override void AttachView(INavigateView viewType)
        {
            View.Close = () => Close();
        }

        private void PlotDestination()
        {
            if (Entity != null)
            {
                // Entities of any other type plot nothing and raise no error; only a null entity
                // is reported.
                if (Entity is JobEntity)
                {
                    View.SetJobDetails((JobEntity)Entity);
                }
                else if (Entity is DisposalSupplierSiteEntity)
                {
                    View.SetDisposalDetails((DisposalSupplierSiteEntity)Entity);	
                }
            }
            else
            {
                var message = strings.InvalidDestinationCoordinates;
                // Reported twice, as a notification and as a modal dialog carrying the same text.
                Broadcast(new NotificationMessage(message, true));
                Broadcast(new ShowMessageDialogMessage(this, strings.InvalidDestination, message));    
            }
        }
    }
}
