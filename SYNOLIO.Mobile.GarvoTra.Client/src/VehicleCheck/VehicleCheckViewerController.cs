/*
 * Shows a vehicle check for the logged-in vehicle, with its images and a list of stored checks to
 * choose from. On activation it uses the check already in VehicleCheck or, if there is none, the
 * newest stored one, and it closes when neither exists. Choosing a check in the view replaces
 * VehicleCheck and reloads the display. The controller passes itself to VehicleCheckHelper as the
 * broadcaster, so the helper's file loads go through this controller's broadcasts.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.IO;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck
{
    public class VehicleCheckViewerController : GarvoTraBaseController<IVehicleCheckViewerView>
    {
        /// <summary>
        /// Images of the current check, replaced on each RefreshView.
        /// </summary>
        private IList<ImageFile> photos;

        private readonly VehicleCheckHelper checkHelper;

        public VehicleCheckViewerController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
            this.checkHelper = new VehicleCheckHelper(this);
        }

        public VehicleCheckEntity VehicleCheck { get; set; }

        private IList<VehicleCheckEntity> PersistedVehicleChecks { get; set; }

        public override void AttachView(IVehicleCheckViewerView viewType)
        {
            viewType.OpenVehicleCheck += this.OnOpenVehicleCheck;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            var loggedInVehicle = ApplicationManager.Instance.LoggedInVehicle;
            // Copies the logged-in vehicle's fields into a VehicleEntity for the view.
            var vehicle = new VehicleEntity
            {
                VehicleId = loggedInVehicle.VehicleId,
                VehicleTypeId = loggedInVehicle.VehicleTypeId,
                VehicleCode = loggedInVehicle.VehicleCode,
                RegistrationNo = loggedInVehicle.RegistrationNo,
                IsDeleted = loggedInVehicle.IsDeleted
            };
            vehicle.Metadata = loggedInVehicle.Metadata;
            this.View.SetVehicle(vehicle);
            if (this.VehicleCheck == null)
            {
                this.VehicleCheck = this.checkHelper.LoadLastCheck();
            }

            if (this.VehicleCheck == null)
            {
                this.Close();
            }
            else
            {
                this.RefreshView();
                // Loaded on the activating thread while RefreshView's thread may still be loading
                // images.
                this.PersistedVehicleChecks = this.checkHelper.LoadPersistedChecks();
                this.View.SetPersistedVehicleChecks(this.PersistedVehicleChecks);
            }
        }

        private void RefreshView()
        {
            // View updates and image loading run on a new thread, so these View methods are called
            // from that thread rather than from the caller of RefreshView.
            Thread t = new Thread(() =>
            {
                this.View.SetVehicleCheck(this.VehicleCheck);
                this.photos = this.checkHelper.LoadCheckImages(this.VehicleCheck);
                this.View.SetPhotos(this.photos);
            })
            { Priority = ThreadPriority.Normal };
            t.Start();
        }

        private void OnOpenVehicleCheck(VehicleCheckEntity entity)
        {
            // A null selection is ignored and the current check stays shown.
            if (entity != null)
            {
                this.VehicleCheck = entity;
                this.RefreshView();
            }
        }
    }
}
