/*
 * Shows one container work item and its route job, and keeps the view's current-location display
 * up to date while the screen is active. OnActivated pushes Item and RouteJob to the view and
 * subscribes to LocationManager.LocationUpdated. OnDeactivated removes that handler, so updates
 * stop while the screen is inactive and repeated activations don't stack handlers.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Configuration;
using System;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ContainerWorkItemNavigationController
        : GarvoTraBaseController<IContainerWorkItemNavigationView>
    {
        public RouteJobEntity RouteJob { get; set; }

        public ContainerWorkEntity Item { get; set; }

        #region Constructor, Initialisation

        public ContainerWorkItemNavigationController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IContainerWorkItemNavigationView viewType)
        {

        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            this.View.SetSelectedItem(this.Item);
            this.View.SetRouteJob(this.RouteJob);

            LocationManager.LocationUpdated += LocationUpdated;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            if (LocationManager is not null)
            {
                LocationManager.LocationUpdated -= LocationUpdated;
            }

            base.OnDeactivated(sender, e);
        }

        #endregion

        #region Private methods


        private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            // Null updates are ignored, so the view keeps showing the last position it was given.
            if (location is not null)
            {
                locationSettings.CurrentPosition = new GPSCoordinate(location.Latitude, location.Longitude);
                locationSettings.CurrentBearing = location.Bearing;
                locationSettings.CurrentSpeed = location.Speed;
                this.View.RefreshCurrentLocation(locationSettings);
            }
        }

        /// <summary>
        /// A single instance is updated in place on each location fix and passed to the view every
        /// time, rather than a new object per update.
        /// </summary>
        private readonly LocationSettings locationSettings = new();

        #endregion
    }
}
