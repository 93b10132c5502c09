/*
 * Shows a QR code that lets a chosen helper log in for the current route. The route id, helper
 * name and username must be set before activation, because activation reads them, together with
 * the logged-in vehicle, to build a HelperLoginModel for the view to render. The OK command only
 * closes the screen and returns nothing.
 */
using GalaSoft.MvvmLight.Command;
using System;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using FluentValidation;
using SYNOLIO.Mobile.GarvoTra.Client.Models;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class HelperShowQRCodeController : GarvoTraBaseController<IHelperShowQRCodeView>
    {
        /// <summary>
        /// These names match the keys "RouteId", "HelperName" and "Username" in the parameters
        /// HelperListController sends when it opens this screen.
        /// </summary>
        public int RouteId { get; set; }
        public string HelperName { get; set; }
        public string Username { get; set; }
        public RelayCommand OkClickCommand { get; set; }
        public HelperShowQRCodeController(SYNOLIO.Broadcast.IBroadcastController broadcast, SYNOLIO.Mobile.Client.IToaster toaster)
         : base(broadcast, toaster)
        {
            OkClickCommand = new RelayCommand(() =>
            {
                Close();
            });
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);


            // The QR payload combines the helper's name and username with the route and the
            // currently logged-in vehicle, so the helper's login is tied to this crew's route and
            // vehicle.
            View.GenerateQRCode(new HelperLoginModel() { 
                HelperName = this.HelperName,
                Username = this.Username,
                RouteId= this.RouteId,
                VehicleId = SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId,
            
            });
        }
    }
}
