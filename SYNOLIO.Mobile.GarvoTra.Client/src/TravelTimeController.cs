using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// A <see cref="IController" /> that controls travel time.
    /// </summary>
    public class TravelTimeController : GarvoTraBaseController<ITravelTimeView>
    {
        /// <summary>
        /// The <see cref="TravelTimeEntity" /> being created.
        /// </summary>
        private TravelTimeEntity _travelTime;

        /// <summary>
        /// Gets or sets the owner type.
        /// </summary>
        public EntityOwnerType OwnerType { get; set; }

        /// <summary>
        /// Gets or sets the owner id.
        /// </summary>
        public int OwnerId { get; set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="TravelTimeController" /> class.
        /// </summary>
        /// <param name="broadcastController">The <see cref="IBroadcastController" />.</param>
        /// <param name="toaster">The <see cref="IToaster" />.</param>
        public TravelTimeController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Attach a <see cref="ITravelTimeView" /> to the current <see cref="IController" />.
        /// </summary>
        /// <param name="viewType">The <see cref="ITravelTimeView" /> to attach.</param>
        public override void AttachView(ITravelTimeView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.SetStartTimeNow += OnSetStartTimeNow;
            viewType.SetEndTimeNow += OnSetEndTimeNow;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Start and end come from separate clock reads, so the end is the start plus the
            // configured span and a tiny gap. For example, a 30-minute default at 08:00 gives
            // 08:00 to 08:30. A zero or negative default fails the save check until a time is
            // changed.
            _travelTime =
                new TravelTimeEntity
                {
                    OwnerType = (int) OwnerType,
                    OwnerId = OwnerId,
                    IsTravelToWork = true,
                    StartTimestamp = DateTime.Now,
                    EndTimestamp = DateTime.Now.Add(GarvoTraConfigurationCollection.Instance.TravelTimeEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                };

            View.SetTravelTime(_travelTime);
        }

        /// <summary>
        /// Called when we need to save the entity.
        /// </summary>
        private void OnSave()
        {
            var errors = "";
            // Equal times are rejected too, so a zero-length record never saves.
            if (_travelTime.EndTimestamp <= _travelTime.StartTimestamp)
                errors = $"{strings.Error_EndTimeMustBeAfterStartTime}\r\n";

            if (!string.IsNullOrWhiteSpace(errors))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, $"{strings.Error_PleaseResolveTheFollowing}\r\n{errors}", true));
                // Returning leaves the screen open with the entered times, so the worker can
                // correct them.
                return;
            }

            // UTC dates are set only once the times pass the check.
            TimeRangeDateHelper.SetUtcDates(_travelTime);

            Broadcast(new PostEntityMessage<TravelTimeEntity>(_travelTime, null));
            // The screen closes straight after the post is broadcast.
            Close();
        }

        /// <summary>
        /// Called when the <see cref="ITravelTimeView" /> is cancelled.
        /// </summary>
        private void OnCancel()
        {
            Close();
        }

        /// <summary>
        /// Sets the start timestamp.
        /// </summary>
        private void OnSetStartTimeNow()
        {
            // Moving the start to now can put it after the end. That is caught only on save, not
            // here.
            _travelTime.StartTimestamp = DateTime.Now;
            View.SetTravelTime(_travelTime);
        }

        /// <summary>
        /// Sets the end timestamp
        /// </summary>
        private void OnSetEndTimeNow()
        {
            _travelTime.EndTimestamp = DateTime.Now;
            View.SetTravelTime(_travelTime);
        }
    }
}
