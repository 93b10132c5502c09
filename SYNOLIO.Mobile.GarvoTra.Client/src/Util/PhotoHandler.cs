/*
 * Captures, lists and deletes photos filed under one owner key, and pushes the loaded list to a
 * gallery view. The key is the given ownerType and ownerId or, when those are null, the route
 * item's runtime type name and id. OnTakePhoto builds overlay text and has the image service take
 * the photo. Once a new photo exists it deletes the one being replaced, then reloads the gallery
 * through RefreshPhotos. Load and delete failures are reported as notification messages via the
 * controller instead of being thrown. UpdateView swaps the view that later refreshes write to.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class PhotoHandler(
        IController controller,
        IPhotoGalleryView photoGalleryView,
        IRouteItemEntity routeItem,
        ILocationManager locationManager,
        IMobileConfiguration mobileConfiguration,
        IApplicationManager applicationManager,
        string? ownerType = null,
        int? ownerId = null,
        Action? onPhotoSaved = null)
    {
        protected IController Controller { get; init; } = controller;

        protected IPhotoGalleryView PhotoGalleryView { get; private set; } = photoGalleryView;

        protected IRouteItemEntity RouteItem { get; init; } = routeItem;

        protected ILocationManager LocationManager { get; init; } = locationManager;

        protected IMobileConfiguration MobileConfiguration { get; init; } = mobileConfiguration;

        /// <summary>
        /// The file manager and image service are read from applicationManager once, at
        /// construction.
        /// </summary>
        private readonly IFileManager fileManager = applicationManager.FileManager;
        
        public IImageService ImageService { get; } = applicationManager.ImageService;

        private readonly string? ownerType = ownerType;
        private readonly int? ownerId = ownerId;
        private Action? OnPhotoSaved { get; init; } = onPhotoSaved;


        public void UpdateView(IPhotoGalleryView view) {
            this.PhotoGalleryView = view;
        }

        /// <summary>
        /// True while OnTakePhoto runs; the finally block resets it even when the capture throws.
        /// </summary>
        public bool IsCapturing { get; private set; }

        public async Task OnTakePhoto(ImageFile? photoForDeletion) {
            this.IsCapturing = true;

            try {
                bool highQualityEnabled = this.MobileConfiguration.IsHighQualityImageCaptureEnabled;

                // Overlay lines show UTC and local time in the current culture's short formats,
                // followed by the work item name.
                var photoOverlayText = new List<string> {
                    $"{strings.UtcTimestamp}{DateTime.UtcNow.ToShortTimeString()} {DateTime.UtcNow.ToShortDateString()}",
                    $"{strings.LocalTime}{DateTime.Now.ToShortTimeString()} {DateTime.Now.ToShortDateString()}",
                    $"{strings.CustomerSite}{RouteItem.WorkItemName}"
                };

                if (this.RouteItem.ShouldAddRouteItemIdOverlay) {
                    // The label depends on the route item's runtime type: RouteJobEntity gets
                    // RouteJobId, any other type gets RouteVisitId.
                    string routeItemIdLabel = this.RouteItem is RouteJobEntity ? "RouteJobId" : "RouteVisitId";
                    photoOverlayText.Add($"{routeItemIdLabel}: {this.RouteItem.RouteItemId}");
                }

                if (this.LocationManager.HasValidLocation()) {
                    photoOverlayText.Add($"{strings.Location}{this.LocationManager.GetCurrentLocation().Location.Latitude}, {this.LocationManager.GetCurrentLocation().Location.Longitude}");
                } else {
                    photoOverlayText.Add($"{strings.LocationUnknown}");
                }

                ImageFile? createdPhoto = await this.ImageService.TakePhoto(ownerType ?? this.RouteItem.GetType().Name, this.ownerId ?? this.RouteItem.GetId(), photoOverlayText);
                // The old photo is deleted only when a new one was created, so a capture that
                // yields null leaves it in place. The deletion refreshes the gallery itself,
                // before the capture refresh below.
                if (createdPhoto != null && photoForDeletion != null) {
                    await this.OnDeletePhoto(photoForDeletion);
                }

                // Invoked whether or not a photo was created.
                this.OnPhotoSaved?.Invoke();

                await this.RefreshPhotos(SetPhotoRequestType.Capture);
            } finally {
                this.IsCapturing = false;
            }
        }

        public async Task RefreshPhotos(SetPhotoRequestType setPhotoRequestType) {
            try {
                // The ImageFile built from the owner key tells LoadAsync which owner's photos to
                // load.
                var fileDetails = new ImageFile(this.ownerType ?? this.RouteItem.GetType().Name, this.ownerId ?? this.RouteItem.GetId());
                IList<ImageFile> photos = await this.fileManager.LoadAsync<ImageFile>(fileDetails);
                this.PhotoGalleryView.SetPhotos(photos, setPhotoRequestType);
            } catch (Exception ex) {
                this.Controller?.Broadcast(new NotificationMessage(ex, "RefreshPhotos"));
            }
        }

        /// <summary>
        /// Unlike RefreshPhotos, this returns the list without updating the view, and gives an
        /// empty list when loading fails.
        /// </summary>
        public async Task<IList<ImageFile>> GetPhotos() {
            IList<ImageFile>? photos;
            try {
                var fileDetails = new ImageFile(this.ownerType ?? this.RouteItem.GetType().Name, this.ownerId ?? this.RouteItem.GetId());

                photos = await this.fileManager.LoadAsync<ImageFile>(fileDetails);
            } catch (Exception ex) {
                this.Controller.Broadcast(new NotificationMessage(ex, "GetPhotos"));
                photos = [];
            }

            return photos;
        }
        public async Task OnDeletePhoto(ImageFile photo)
        {
            try
            {   
                await this.fileManager.DeleteAsync(photo);

                await this.RefreshPhotos(SetPhotoRequestType.Delete);
            }
            catch (Exception ex)
            {
                this.Controller.Broadcast(new NotificationMessage(ex, "OnDeletePhoto"));
            }
        }
    }
}
