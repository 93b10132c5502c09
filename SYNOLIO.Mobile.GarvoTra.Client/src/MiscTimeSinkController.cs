/*
 * Lets the user record a miscellaneous period of time with a start, an end and a description,
 * owned by the owner type and id set on the controller. On first activation it pauses the vehicle
 * idle helper, which is resumed when the screen closes. Each activation creates the entity if
 * there is none yet, pushes it to the view and asks for the reason list. View events edit the
 * timestamps in place and refresh the view. Save validates the record, converts its dates to UTC,
 * broadcasts it for posting and then closes the screen.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class MiscTimeSinkController : GarvoTraBaseController<IMiscTimeSinkView>
    {
        /// <summary>
        /// Created on the first activation and kept for the life of the controller, so later
        /// activations show the user's edits rather than a fresh record.
        /// </summary>
        private MiscTimeSinkEntity _miscTimeSink;

        /// <summary>
        /// Copied into the entity only when it is first created, so this and OwnerId must be set
        /// before the first activation.
        /// </summary>
        public SYNOLIO.Mobile.Entity.EntityOwnerType OwnerType { get; set; }

        public int OwnerId { get; set; }

        public MiscTimeSinkController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IMiscTimeSinkView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.SetStartTimeNow += OnSetStartTimeNow;
            viewType.SetEndTimeNow += OnSetEndTimeNow;
            viewType.Reset += OnReset;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            // Stays paused until OnClosed resumes it, not merely while this screen is active.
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

            if (_miscTimeSink == null)
            {
                // Start defaults to now and end to now plus the configured default span, so a
                // 15-minute span opened at 10:00 gives 10:00 to 10:15. The current UTC offset is
                // stored in ticks alongside the local times.
                _miscTimeSink = new MiscTimeSinkEntity()
                {
                    OwnerType = (int)OwnerType,
                    OwnerId = OwnerId,
                    StartTimestamp = DateTime.Now,
                    EndTimestamp = DateTime.Now.Add(GarvoTraConfigurationCollection.Instance.MiscEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                };
            }

            View.SetMiscTimeSink(_miscTimeSink);
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.MiscTimeSink, setMiscTimeSinkReasons: miscTimeSinkReasons => View.SetMiscTimeSinkReasons(miscTimeSinkReasons));
        }

        private void OnSave()
        {
            var errors = "";

            // Both checks run, so every problem is reported at once. The first message ends with a
            // line break so that the second one sits on its own line.
            if (_miscTimeSink.EndTimestamp <= _miscTimeSink.StartTimestamp)
            {
                errors = string.Format("{0}\r\n", strings.Error_EndTimeMustBeAfterStartTime);
            }

            if (String.IsNullOrWhiteSpace(_miscTimeSink.Description))
            {
                errors += strings.Error_DescriptionMustBeEntered;
            }

            if (!String.IsNullOrWhiteSpace(errors))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, string.Format("{0}\r\n{1}", strings.Error_PleaseResolveTheFollowing, errors)));
                return;
            }

            // Dates are converted only after validation passes, so a rejected save leaves
            // untouched the local times that the view shows.
            TimeRangeDateHelper.SetUtcDates(_miscTimeSink);

            Broadcast(new PostEntityMessage<MiscTimeSinkEntity>(_miscTimeSink));
            Close();
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnSetStartTimeNow()
        {
            _miscTimeSink.StartTimestamp = DateTime.Now;
            View.SetMiscTimeSink(_miscTimeSink);
        }

        private void OnSetEndTimeNow()
        {
            _miscTimeSink.EndTimestamp = DateTime.Now;
            View.SetMiscTimeSink(_miscTimeSink);
        }

        private void OnReset()
        {
            _miscTimeSink.StartTimestamp = DateTime.Now;
            View.SetMiscTimeSink(_miscTimeSink);
        }
    }
}
