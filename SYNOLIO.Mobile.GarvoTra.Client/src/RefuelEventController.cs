/*
 * Builds a refuel event for the logged-in vehicle, lets the user edit it and posts it. Idle
 * tracking through VehicleIdleHelper is paused on first activation and resumed on close, so it
 * stays suspended for the whole life of the screen. Each activation creates the entity only if
 * none exists yet, so edits survive when the user comes back to the screen. Supplier sites are
 * reloaded and sorted by name each time. The view's buttons change the entity's times and refresh
 * the view, and Save either shows every validation error in one dialog or converts the times to
 * UTC, posts the event and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RefuelEventController : GarvoTraBaseController<IRefuelEventView>
    {
        public EntityOwnerType OwnerType { get; set; }
        public int OwnerId { get; set; }

        private RefuelEventEntity _refuelEvent;

        public RefuelEventController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IRefuelEventView viewType)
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

            // Keeping the existing entity here means a second activation does not wipe the user's
            // input.
            if (_refuelEvent == null)
            {
                _refuelEvent = new RefuelEventEntity
                {
                    OwnerType = (int)OwnerType,
                    OwnerId = OwnerId,
                    StartTimestamp = DateTime.Now,
                    EndTimestamp = DateTime.Now.Add(GarvoTraConfigurationCollection.Instance.RefuelEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                };
            }

            IList<RefuelSupplierSiteEntity> sites = null;
            Broadcast(new GetAllEntitiesMessage<RefuelSupplierSiteEntity>((ss) => sites = ss));

            // Only a non-empty list is sorted; a null list is passed to the view unchanged.
            if (sites != null && sites.Count > 0)
            {
                sites = sites.OrderBy(s => s.SiteName).ToList();
            }
            View.SetRefuelEvent(_refuelEvent);
            View.SetRefuelSites(sites);
        }

        private void OnSave()
        {
            // Messages are added to this string, each ending in "\r\n", and a whitespace-only
            // result means the event is valid.
            string error = "";

            if (!_refuelEvent.EndTimestamp.HasValue)
            {
                error += "End Time is required.\r\n";
            }

            if (!_refuelEvent.StartTimestamp.HasValue)
            {
                error += "Start Time is required.\r\n";
            }

            if (_refuelEvent.EndTimestamp.HasValue && _refuelEvent.StartTimestamp.HasValue && _refuelEvent.EndTimestamp.Value <= _refuelEvent.StartTimestamp.Value)
            {
                error = strings.Error_EndTimeMustBeAfterStartTime + "\r\n";
            }

            // Zero counts as invalid, as does any negative volume.
            if (_refuelEvent.Volume <= 0)
            {
                error += strings.Error_VolumeMustBePositiveValue + "\r\n";
            }

            // A SupplierSiteId of zero or less means no site has been picked.
            if (_refuelEvent.SupplierSiteId <= 0)
            {
                error += strings.Error_SupplierMustBeSelected + "\r\n";
            }

            if (!string.IsNullOrWhiteSpace(error))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.Error_PleaseResolveTheFollowing + "\r\n" + error));
            }
            else
            {
                // The times are converted to UTC only after validation passes, just before the
                // post, and the post passes no completion callback.
                TimeRangeDateHelper.SetUtcDates(_refuelEvent);
                Broadcast(new PostEntityMessage<RefuelEventEntity>(_refuelEvent, null));
                Close();
            }
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnSetStartTimeNow()
        {
            _refuelEvent.StartTimestamp = DateTime.Now;
            // The view is refreshed after each change so that it shows the entity's new time.
            View.SetRefuelEvent(_refuelEvent);
        }

        private void OnSetEndTimeNow()
        {
            _refuelEvent.EndTimestamp = DateTime.Now;
            View.SetRefuelEvent(_refuelEvent);
        }

        private void OnReset()
        {
            // Only StartTimestamp is set back to now; EndTimestamp keeps its current value.
            _refuelEvent.StartTimestamp = DateTime.Now;
            View.SetRefuelEvent(_refuelEvent);
        }
    }
}
