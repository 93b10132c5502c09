/*
 * Drives a photo gallery screen for a route item. It wires the view's cancel, delete and
 * take-photo events, builds a PhotoHandler on first activation, and on later activations rebinds
 * the view and reloads photos unless a capture is in progress. System configuration is requested
 * when the controller is initialised, and again on first activation if it has not arrived yet. For
 * route jobs, that configuration decides whether photo buttons are disabled once a customer
 * signature is valid. When ButtonId is set, OnDone closes only if at least one photo exists and
 * returns that id as the close result.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class BaseItemImageGalleryController<T> : GarvoTraBaseController<T> where T : IRouteItemImageGalleryView
    {
        private readonly ISystemConfigurationProvider SystemConfigurationProvider;
        private SystemConfiguration systemConfiguration;
        protected PhotoHandler PhotoHandler;

        public IRouteItemEntity RouteItem { get; set; }
        public int? ButtonId { get; set; }
        /// <summary>
        /// Taken from the runtime type name of RouteItem and passed to the PhotoHandler
        /// constructor, so it throws a NullReferenceException if read while RouteItem is null;
        /// subclasses may override it along with OwnerId.
        /// </summary>
        public virtual string OwnerType => RouteItem.GetType().Name;

        public virtual int OwnerId => RouteItem.GetId();

        public BaseItemImageGalleryController(IBroadcastController broadcastController, IToaster toaster, ISystemConfigurationProvider systemConfigurationProvider)
            : base(broadcastController, toaster)
        {
            SystemConfigurationProvider = systemConfigurationProvider;
        }

        protected override async void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            // The configuration arrives asynchronously, so OnFirstActivated loads it itself if
            // this assignment has not completed yet.
            systemConfiguration = await SystemConfigurationProvider.GetConfigurationAsync();
        }

        public override void AttachView(T viewType)
        {
            viewType.Cancel += OnCancel;
            viewType.DeletePhoto += OnDeletePhoto;
            viewType.TakePhoto += OnTakePhoto;
        }

        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Every later step reads RouteItem, so without one the screen closes straight away.
            if (RouteItem == null)
            {
                Close();
                return;
            }

            // PhotoHandler stays null until OnFirstActivated creates it, so this block only acts
            // once the handler exists; it rebinds the current view and photo limit before any
            // reload.
            if (PhotoHandler != null)
            {
                try
                {
                    View.PhotoLimit = RouteItem.GetPhotoLimit();
                    PhotoHandler.UpdateView(View as IPhotoGalleryView);

                    // While a capture is in progress the current photo list is kept rather than
                    // reloaded.
                    if (!PhotoHandler.IsCapturing)
                    {
                        await PhotoHandler.RefreshPhotos(SetPhotoRequestType.Load);
                    }

                    if (RouteItem.WorkItemType.Equals(SYNOLIO.Mobile.GarvoTra.Entity.WorkItemType.RouteJob))
                    {
                        View.HideButtons();
                    }
                }
                catch (Exception ex)
                {
                    // This method is async void, so failures are reported as a broadcast
                    // notification tagged with class and method instead of reaching the caller.
                    Broadcast(new NotificationMessage(ex, "OnActivated", new Dictionary<string, string> { { "Class", "BaseItemImageGalleryController" }, { "Method", "OnActivated" } }));
                }
            }
        }

        protected override async void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            View.PhotoLimit = RouteItem.GetPhotoLimit();

            // The handler is created once here and reused by OnActivated, OnDeletePhoto and
            // OnTakePhoto, all of which depend on it having been built.
            PhotoHandler = new PhotoHandler(this, View as IPhotoGalleryView, RouteItem, LocationManager, GarvoTraConfigurationCollection.Instance, ApplicationManager.Instance, OwnerType, OwnerId);

            await PhotoHandler.RefreshPhotos(SetPhotoRequestType.Load);

            if (RouteItem.WorkItemType.Equals(SYNOLIO.Mobile.GarvoTra.Entity.WorkItemType.RouteJob))
            {
                // Reuses the configuration loaded in OnInitialised if it has arrived; otherwise it
                // is awaited here.
                systemConfiguration = systemConfiguration ?? await SystemConfigurationProvider.GetConfigurationAsync();
                // For example, a valid signature with LockPhotoCaptureAfterSignatureCapture true
                // disables the buttons, and if either is false they stay enabled; route jobs are
                // cast to RouteJobEntity to read the signature flag.
                View.DisableButtons = ((RouteItem as RouteJobEntity).IsCustomerSignatureValid && systemConfiguration.LockPhotoCaptureAfterSignatureCapture);
                View.HideButtons();
            }

            if (ButtonId != null)
            {
                View.ButtonId = (int)ButtonId;
            }
        }

        protected virtual void OnDone()
        {
            this.OnCancel(false);
        }

        /// <summary>
        /// A back press, or no ButtonId, closes with no result. With ButtonId 5 and two photos,
        /// CloseResult becomes 5 and the screen closes. With zero photos the mandatory message is
        /// shown and the screen stays open.
        /// </summary>
        private void OnCancel(bool isBackPressed)
        {
            if (ButtonId != null && !isBackPressed)
            {
                if (View.photos.Count > 0)
                {
                    CloseResult = ButtonId;
                    Close();
                    return;
                }

                View.ShowMandatoryMessage();
                return;
            }

            Close();
        }

        /// <summary>
        /// Deleting and taking photos are passed through unchanged to the shared PhotoHandler.
        /// </summary>
        private Task OnDeletePhoto(ImageFile photo)
        {
            return PhotoHandler.OnDeletePhoto(photo);
        }

        private Task OnTakePhoto(ImageFile photoForDeletion)
        {
            return PhotoHandler.OnTakePhoto(photoForDeletion);
        }
    }
}
