using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.IO;
using File = SYNOLIO.Mobile.Client.IO.File;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Request.Image;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// The `ContainerWorkItemReasonSelectorController` class extends the `ReasonSelectorController` class.
    /// It provides properties and methods for handling container work items, routes, and reasons.
    /// </summary>
    public class ContainerWorkItemReasonSelectorController : ReasonSelectorController<IContainerWorkItemReasonSelectorView>
    {
        /// <summary>
        /// Initializes a new instance of the ContainerWorkItemReasonSelectorController class.
        /// </summary>
        /// <param name="broadcastController">The broadcast controller used for communication between the controller and other parts of the application.</param>
        /// <param name="toaster">The toaster service used for displaying toast notifications.</param>
        public ContainerWorkItemReasonSelectorController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        // Properties

        /// <summary>
        /// Gets or sets the container item.
        /// </summary>
        public ContainerWorkEntity ContainerItem { get; set; }

        /// <summary>
        /// Gets or sets the ID of a Route.
        /// </summary>
        /// <remarks>
        /// The `RouteId` property represents the unique identifier of a Route.
        /// It is used to identify and reference a specific Route within the system.
        /// </remarks>
        public int RouteId { get; set; }

        // Methods

        /// <summary>
        /// Attach the view to the controller.
        /// </summary>
        /// <param name="viewType">The view to be attached.</param>
        public override void AttachView(IContainerWorkItemReasonSelectorView viewType)
        {
            base.AttachView(viewType);

            viewType.TakePhoto += OnTakePhoto;
            viewType.DeletePhoto += OnDeletePhoto;
        }

        protected override async Task GetReasonsAndSendToView()
        {
            // Without a container item, no photos are loaded, but reasons are still queried and
            // sent.
            if (ContainerItem != null)
            {
                // Set container item
                View.SetContainerWorkItem(ContainerItem);

                // Load photos in background
                await Task.Run(() => RefreshPhotos(SetPhotoRequestType.Load));
            }

            // Query reasons from the database
            var reasons = await ReasonHelper.GetReasonsAsync(ApplicationManager.Instance.EntityManager, ReasonCategory, 0);
            // A null or empty result is replaced with a new empty list, so SetReasons never
            // receives null.
            if (reasons != null && reasons.Count > 0)
            {
                RouteEntity route =
                    ApplicationManager.Instance.EntityManager.GetById<CollectionRouteEntity>(RouteId, false);

                // The route filter applies only when the route exists and lists at least one
                // allowed reason. A missing route or an empty list leaves every reason offered. If
                // none of the reasons are allowed, an empty list reaches the view.
                if (route != null && route.AllowedRejectReasons != null && route.AllowedRejectReasons.Count > 0)
                {
                    reasons = reasons.Where(x => route.AllowedRejectReasons.Contains(x.ReasonId)).ToList();
                }

                // Keeps the first reason for each ReasonId and preserves the order, so IDs 3, 5, 3
                // become 3, 5. This runs after the route filter, so duplicates are dropped from
                // whatever survives it.
                reasons = reasons.GroupBy(i => i.ReasonId).Select(g => g.First()).ToList();
            }
            else
            {
                // Send back empty list
                reasons = new List<ReasonEntity>();
            }

            // Set reasons on the view
            View.SetReasons(reasons);
        }

        /// <summary>
        /// Handles the selection of a reason.
        /// </summary>
        /// <param name="reason">The selected reason.</param>
        protected override void OnSelectReason(ReasonEntity reason)
        {
            // Query for number of photos remaining
            if (View.photos.Count == 0)
            {
                // Zero photos, show warning
                Broadcast(new ShowChoiceDialogMessage(
                    this,
                    strings.AreYouSure,
                    strings.AreYouSure_ProceedWithoutImage,
                    false,
                    choice =>
                    {
                        // Only Ok proceeds. Any other choice leaves the selector open so a photo
                        // can still be taken.
                        if (choice == DialogChoice.Ok)
                        {
                            OnReasonSelectedAndPhotoTaken(reason);
                        }
                    },
                    true));
            }
            else
            {
                // With at least one photo attached, the reason is accepted without asking.
                OnReasonSelectedAndPhotoTaken(reason);
            }
        }

        /// <summary>
        /// Sets the selected reason as the close result and closes.
        /// </summary>
        /// <param name="reason">The selected reason.</param>
        private void OnReasonSelectedAndPhotoTaken(ReasonEntity reason)
        {
            // Set close result
            if (reason != null && reason.ReasonId > 0)
            {
               // A null reason or a ReasonId of zero or below closes with a ReasonId 0 entity
               // instead, so the caller always gets a non-null result and can treat 0 as a cancel.
               CloseResult = reason;
            }
            else
            {
                // Cancel
                CloseResult = new ReasonEntity
                {
                    ReasonId = 0,
                };
            }

            // Close, sending result back to caller
            Close();
        }

        /// <summary>
        /// Takes a photo.
        /// </summary>
        private void OnTakePhoto()
        {
            // Set capture quality
            TakePhotoRequest.CameraCaptureQuality captureQuality = TakePhotoRequest.CameraCaptureQuality.None;
            // Capture quality stays at None unless high-quality capture is enabled in
            // configuration.
            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                captureQuality = TakePhotoRequest.CameraCaptureQuality.High;
            }

            // Take photo
            Broadcast(new TakePhotoMessage(
                this,
                ContainerItem.GetType(),
                ContainerItem.ContainerWorkId,
                photo=>
                {
                    // Refresh photos
                    RefreshPhotos(SetPhotoRequestType.Capture);
                },
                captureQuality,
                null));
        }

        /// <summary>
        /// Deletes a photo.
        /// </summary>
        /// <param name="photo">The ImageFile object representing the photo to be deleted.</param>
        private void OnDeletePhoto(ImageFile photo)
        {
            // Delete photo
            try
            {
                // The list is refreshed only from the delete callback, after the file removal has
                // been handled.
                Broadcast(new DeleteFileMessage(
                    photo,
                    () =>
                    {
                        // Refresh photos
                        RefreshPhotos(SetPhotoRequestType.Delete);
                    }));
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, "OnDeletePhoto"));
            }
        }

        /// <summary>
        /// Refreshes the photos for the current container item.
        /// </summary>
        /// <param name="setPhotoRequestType">The type of request for setting photos.</param>
        private void RefreshPhotos(SetPhotoRequestType setPhotoRequestType)
        {
            // Refresh photos
            try
            {
                // Photos are looked up by the entity's type name and ContainerWorkId, so only
                // photos for this work item are listed.
                ImageFile photo = new ImageFile(ContainerItem.GetType().Name, ContainerItem.ContainerWorkId);
                Broadcast(new LoadFileMessage<ImageFile>(
                    photo, delegate(IList<ImageFile> images)
                    {
                        // The request type tells the view whether this refresh follows a load, a
                        // capture or a delete.
                        View.SetPhotos(images, setPhotoRequestType);
                    }, true));
            }
            catch (Exception ex)
            {
                // A missing photo directory is not reported. Any other exception raised while
                // sending the load request is shown as a notification.
                if (!(ex is DirectoryNotFoundException))
                {
                    Broadcast(new NotificationMessage(
                        string.Format(strings.FailedToRefreshPhotosForItem, ContainerItem.ContainerWorkId), ex));
                }
            }
        }
    }
}
