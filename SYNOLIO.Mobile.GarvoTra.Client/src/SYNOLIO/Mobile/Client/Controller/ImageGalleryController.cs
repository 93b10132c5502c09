/*
 * Shows thumbnails of the images that belong to the owner named by OwnerTypeName and OwnerId, so
 * both must be set before activation. The list is loaded on activation and reloaded after each
 * delete. Enlarging a thumbnail looks up its full-size file and opens an image viewer with it.
 */
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class ImageGalleryController : Controller<IImageGalleryView>
    {
        public string OwnerTypeName { get; set; }
        public int OwnerId { get; set; }

        public ImageGalleryController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IImageGalleryView viewType)
        {
            this.View.EnlargeImage += EnlargeImage;
            this.View.DeleteImage += DeleteImage;
        }
        
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            RefreshImages();
        }
        
        private void RefreshImages()
        {
            try
            {
                // The owner's type name and id pick which image files are loaded.
                var imageFile = new SYNOLIO.Mobile.Client.IO.ImageFile(OwnerTypeName, OwnerId);
                Broadcast(new LoadFileMessage<SYNOLIO.Mobile.Client.IO.ImageFile>(imageFile, (images) =>
                {
                    View.SetImageThumbnails(images);
                }, true));
            }
            catch (Exception ex)
            {
                // A missing directory, such as an owner with no images yet, is silently ignored
                // and the thumbnails are left as they are. Any other error is reported.
                if(!(ex is System.IO.DirectoryNotFoundException))
                    Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(String.Format(strings.FailedToRefreshImages, OwnerTypeName, OwnerId), ex));
            }
        }

        private void EnlargeImage(SYNOLIO.Mobile.Client.IO.ImageFile thumbnail)
        {
            try
            {
                Broadcast(new LoadFileMessage<Mobile.Client.IO.ImageFile>(thumbnail, (fullsizeMatches) => 
                {
                    // Exactly one full-size file must match the thumbnail; null counts as zero, so
                    // null, 0 or 3 matches all throw with that count.
                    if (fullsizeMatches == null || fullsizeMatches.Count != 1)
                    {
                        int foundCount = fullsizeMatches == null ? 0 : fullsizeMatches.Count;
                        throw new Exception(String.Format("Problem finding image to enlarge, expected to find 1 image based on thumbnail but found {0}.", foundCount));
                    }
                    // The single match is handed to the viewer as its "Image" parameter.
                    Broadcast(new Broadcast.Controller.ShowControllerMessage<ImageViewerController>(this, new Dictionary<string, object>() { { "Image", fullsizeMatches[0] } }, false));
                }, true));
            }
            catch (Exception ex)
            {
                // Any failure is reported and closes the whole gallery.
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, "EnlargeImage"));
                Close();
            }
        }

        private void DeleteImage(SYNOLIO.Mobile.Client.IO.ImageFile thumbnail)
        {
            try
            {
                // The thumbnail list is reloaded after the delete is broadcast, so the removed
                // image drops off the view.
                Broadcast(new DeleteFileMessage(thumbnail));
                RefreshImages();
            }
            catch (Exception ex)
            {
                Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, "DeleteImage"));
                Close();
            }
        }
    }
}
