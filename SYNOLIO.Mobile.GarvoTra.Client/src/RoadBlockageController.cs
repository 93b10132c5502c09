/*
 * Records a road blockage report for the logged-in vehicle, with an optional photo, and posts it.
 * It pauses VehicleIdleHelper on first activation and resumes it on close. Each activation creates
 * the entity only if none exists yet, so the user's edits survive when the screen is shown again.
 * The view's events set the times, attach a photo or reset the start time, and then redraw the
 * view from the entity. Save checks that the time range is ordered and that a description is
 * given. It then either lists the problems in one dialog or converts the times to UTC, posts the
 * entity and closes.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client.Request.Image;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RoadBlockageController : GarvoTraBaseController<IRoadBlockageView>
    {
        public EntityOwnerType OwnerType { get; set; }
        public int OwnerId { get; set; }

        private RoadBlockageEntity _roadBlockage;

        public RoadBlockageController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IRoadBlockageView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.TakePhoto += OnTakePhoto;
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

            // Because the entity is only made here when missing, a later activation keeps both the
            // edited fields and any photo.
            if (_roadBlockage == null)
            {
                _roadBlockage = new RoadBlockageEntity
                {
                    OwnerType = (int)OwnerType,
                    OwnerId = OwnerId,
                    StartTimestamp = DateTime.Now,
                    EndTimestamp = DateTime.Now.Add(GarvoTraConfigurationCollection.Instance.RoadBlockageEventDefaultTimeSpan),
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                };
            }

            View.SetRoadBlockage(_roadBlockage);
        }

        private void OnSave()
        {
            string error = "";

            // An end equal to the start also fails, so the range must have a positive length.
            if (_roadBlockage.EndTimestamp <= _roadBlockage.StartTimestamp)
            {
                error = strings.Error_EndTimeMustBeAfterStartTime + "\r\n";
            }

            if (string.IsNullOrWhiteSpace(_roadBlockage.Description))
            {
                error += strings.Error_DescriptionMustBeEntered;
            }

            // Whitespace-only text counts as no error, which is when the entity is saved.
            if (!string.IsNullOrWhiteSpace(error))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.Error_PleaseResolveTheFollowing + "\r\n" + error));
            }
            else
            {
                // Times are converted to UTC only on a successful save, and no completion callback
                // is passed with the post.
                TimeRangeDateHelper.SetUtcDates(_roadBlockage);
                Broadcast(new PostEntityMessage<RoadBlockageEntity>(_roadBlockage, null));
                Close();
            }
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnTakePhoto()
        {
            TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.Default;

            // High quality is used only when the configuration flag is on; otherwise the default
            // quality is requested.
            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.High;
            }

            Broadcast(new TakePhotoMessage(this, (photoBytes) =>
            {
                // A null or zero-length result leaves any earlier photo on both the view and the
                // entity.
                if (photoBytes != null && photoBytes.Length > 0)
                {
                    View.SetPhoto(photoBytes);
                    _roadBlockage.PhotoBytes = photoBytes;
                }
            },
            cameraCaptureQuality));
        }

        private void OnSetStartTimeNow()
        {
            _roadBlockage.StartTimestamp = DateTime.Now;
            // The view is redrawn from the entity so that the new start time is shown.
            View.SetRoadBlockage(_roadBlockage);
        }

        private void OnSetEndTimeNow()
        {
            _roadBlockage.EndTimestamp = DateTime.Now;
            View.SetRoadBlockage(_roadBlockage);
        }

        private void OnReset()
        {
            // Only StartTimestamp is reset to now; EndTimestamp, the description and the photo are
            // kept.
            _roadBlockage.StartTimestamp = DateTime.Now;
            View.SetRoadBlockage(_roadBlockage);
        }
    }
}
