/*
 * Controller for a screen that records a waiting-time event against a route item. Vehicle idle
 * tracking is paused on first activation and resumed on close; the entity is built once from
 * RouteItem and pushed to the view on every activation. The view's buttons stamp the start or end
 * with the current time, and saving checks that the end follows the start before handing the
 * entity back as the close result.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using System;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class WaitingTimeEventController : GarvoTraBaseController<IWaitingTimeView>
    {
        #region Variables

        /// <summary>
        /// Created lazily in OnActivated and kept afterwards, so edits survive later
        /// re-activations.
        /// </summary>
        private WaitingTimeEntity waitingTime;

        #endregion

        #region Properties

        public IRouteItemEntity RouteItem { get; set; }

        #endregion

        #region Constructors

        public WaitingTimeEventController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {

        }

        #endregion

        #region AttachView

        public override void AttachView(IWaitingTimeView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.SetStartTimeNow += OnSetStartTimeNow;
            viewType.SetEndTimeNow += OnSetEndTimeNow;
            // Reset reuses the start handler, so it restamps only the start time and leaves the
            // end unchanged.
            viewType.Reset += OnSetStartTimeNow;
        }
        #endregion

        #region Activation

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            VehicleIdleHelper.Instance.Pause();
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            base.OnClosed(sender, e);
            VehicleIdleHelper.Instance.Resume();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            // RouteItem must be set before the first activation. The default end is now plus the
            // configured span; a start at 10:00 with a fifteen-minute span gives 10:15.
            if (waitingTime == null)
            {
                waitingTime = new WaitingTimeEntity
                {
                    OwnerType = RouteItem.WorkItemType,
                    OwnerId = RouteItem.RouteItemId,
                    CustomerSiteName = RouteItem.CustomerSiteName,
                    StartTimestamp = DateTime.Now,
                    EndTimestamp = DateTime.Now.Add(GarvoTraConfigurationCollection.Instance.WaitingTimeEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                };
            }

            View.SetWaitingTime(waitingTime);
        }

        #endregion

        #region Button Click

        private void OnSave()
        {
            var errorMessage = "";

            //Ensure the end time is after the start time
            if (waitingTime.EndTimestamp <= waitingTime.StartTimestamp)
            {
                errorMessage += strings.Error_EndTimeMustBeAfterStartTime + "\r\n";
            }

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                // The message dialog is shown and the screen stays open for correction.
                this.Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.Error_PleaseResolveTheFollowing + "\r\n" + errorMessage, true));
                return;
            }

            //Close the controller
            CloseResult = waitingTime;
            Close();
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnSetStartTimeNow()
        {
            // Each stamp handler refreshes the view so it shows the updated entity.
            waitingTime.StartTimestamp = DateTime.Now;
            View.SetWaitingTime(waitingTime);
        }

        private void OnSetEndTimeNow()
        {
            waitingTime.EndTimestamp = DateTime.Now;
            View.SetWaitingTime(waitingTime);
        }


        #endregion
    }
}
