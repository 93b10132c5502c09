/*
 * Acts as a photo-gallery wizard step for a route item and, when finished, passes the route item
 * and its photos on to RouteJobLoadInspectionController. It builds on
 * BaseItemImageGalleryController, adds a Done handler to the base view wiring, and turns on the
 * route item id overlay at first activation.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class InspectionWizardController : BaseItemImageGalleryController<IInspectionWizardView>
    {
        public override string OwnerType => "InspectionWizardController";

        public override void AttachView(IInspectionWizardView viewType)
        {
            base.AttachView(viewType);
            viewType.Done += OnDone;
        }

        /// <summary>
        /// Drawn once per instance from 1 to 999, since the upper bound of Next is exclusive.
        /// </summary>
        public override int OwnerId { get; } = new System.Random().Next(1, 1000);

        public InspectionWizardController(SYNOLIO.Broadcast.IBroadcastController broadcastController, SYNOLIO.Mobile.Client.IToaster toaster, ISystemConfigurationProvider systemConfigurationProvider)
           : base( broadcastController,  toaster, systemConfigurationProvider)
        {
        }


        protected override async void OnDone()
        {
           // All photos are fetched first and each is then deleted through PhotoHandler. The list
           // fetched beforehand is still passed on under "Photos".
           var images = await PhotoHandler.GetPhotos();

            foreach (var d in images)
            {
               await PhotoHandler.OnDeletePhoto(d);
            }

            var param = new Dictionary<string, object>() {
                 {"RouteItem", RouteItem},
                 {"Photos", images}
                };

            Broadcast(new ShowControllerMessage<RouteJobLoadInspectionController>(this, param, true));
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Set after the base class's first-activation work, and only on the first activation
            // rather than on every activation.
            RouteItem.ShouldAddRouteItemIdOverlay = true;
        }
    }
}
