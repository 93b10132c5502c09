/*
 * Runs a reason-picking screen for a job and lets the user attach photos before choosing. On
 * activation it shows the job and loads its stored images. Taking or deleting a photo broadcasts a
 * request, and that request's callback reloads the whole image list, passing a request type that
 * tells the view why the list changed. Choosing a reason with no photos first asks for
 * confirmation. The picked reason then becomes the close result. Photos load on activation only
 * when Job was set beforehand.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using System;
using System.IO;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class JobReasonSelectorController : ReasonSelectorController<IJobReasonSelectorView>
    {
        public JobReasonSelectorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        #region Model

        public JobEntity Job { get; set; }

        #endregion Model

        #region Public Methods

        public override void AttachView(IJobReasonSelectorView viewType)
        {
            base.AttachView(viewType);

            // These photo handlers are wired in addition to whatever the base class attaches for
            // reason selection.
            viewType.TakePhoto += OnTakePhoto;
            viewType.DeletePhoto += OnDeletePhoto;
        }

        #endregion Public Methods

        #region Events

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            if (Job != null)
            {
                View.SetJob(Job);
                // Load marks this as the initial fill, as opposed to Capture or Delete.
                RefreshPhotos(SetPhotoRequestType.Load);
            }
        }

        protected override void OnSelectReason(ReasonEntity reason)
        {
            // Prompt for proceeding without a photo
            if (View.photos.Count == 0)
            {
                // Only a Yes answer proceeds. Any other choice leaves the selector open with no
                // result set.
                Broadcast(new ShowChoiceDialogMessage(this, strings.AreYouSure, strings.AreYouSure_ProceedWithoutImage, false, choice =>
                {
                    if (choice == DialogChoice.Yes)
                    {
                        OnReasonSelectedAndPhotoTaken(reason);
                    }
                }, true));
            }
            else
            {
                OnReasonSelectedAndPhotoTaken(reason);
            }
        }

        private void OnReasonSelectedAndPhotoTaken(ReasonEntity reason)
        {
            // A null reason or one whose ReasonId is zero or negative is replaced by a fresh
            // entity with ReasonId 0. Both branches assign CloseResult before closing.
            if (reason != null && reason.ReasonId > 0)
            {
                CloseResult = reason;
            }
            else
            {
                CloseResult = new ReasonEntity() { ReasonId = 0 };
            }

            Close();
        }

        private void OnTakePhoto()
        {
            TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.Standard;

            // The configuration flag upgrades capture from Standard to High. Otherwise Standard is
            // kept.
            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.High;
            }

            // The photo is keyed by the job's runtime type and id. The callback ignores the
            // captured photo and reloads the full list instead.
            Broadcast(new TakePhotoMessage(this, Job.GetType(), Job.GetId(), photo =>
            {
                RefreshPhotos(SetPhotoRequestType.Capture);
            }, cameraCaptureQuality));
        }

        private void OnDeletePhoto(ImageFile photo)
        {
            try
            {
                Broadcast(new DeleteFileMessage(photo, () =>
                {
                    RefreshPhotos(SetPhotoRequestType.Delete);
                }));
            }
            catch (Exception e)
            {
                // A synchronous failure while broadcasting the delete is reported as a
                // notification tagged with this method's name.
                Broadcast(new NotificationMessage(e, nameof(OnDeletePhoto)));
            }
        }

        #endregion Events

        #region Methods

        private void RefreshPhotos(SetPhotoRequestType setPhotoRequestType)
        {
            try
            {
                // Images are located by the job type's name plus JobId, which ties every photo to
                // one job.
                ImageFile imageFile = new(Job.GetType().Name, Job.JobId);

                Broadcast(new LoadFileMessage<ImageFile>(imageFile, images =>
                {
                    View.SetPhotos(images, setPhotoRequestType);
                }, true));
            }
            catch (Exception e)
            {
                // A DirectoryNotFoundException is swallowed silently. Any other failure is
                // reported with the job's id.
                if (e is not DirectoryNotFoundException)
                {
                    Broadcast(new NotificationMessage(string.Format(strings.FailedToRefreshPhotosForItem, Job.JobId), e));
                }
            }
        }

        #endregion Methods
    }
}
