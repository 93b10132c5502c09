/*
 * Drives a photo capture screen. A take-photo request from the view is broadcast as a message, and
 * its callback stores the returned attachment id and shows the photo content. Saving closes with
 * OK, but only once an id is set. Closing any other way leaves ModalResult at None, so a caller
 * can read ModalResult and AttachmentId after the screen closes.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class PhotoCaptureController : Controller<IPhotoCaptureView>
    {
        public ModalResult ModalResult { get; private set; }

        public int? AttachmentId { get; private set; }

        public PhotoCaptureController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {

        }

        public override void AttachView(IPhotoCaptureView viewType)
        {
            this.View.TakePhoto += TakePhoto;
            this.View.Save += Save;
            this.View.CloseView += CloseView;
        }

        private void TakePhoto()
        {
            this.Broadcast(new TakePhotoMessage(this, this.GetType(), 0, photo =>
            {
                AttachmentId = photo.Id;
                this.View.SetPhoto(photo.Content);
            }));
        }

        private void Save()
        {
            // Without a captured photo the screen stays open and a warning toast is shown instead.
            if (AttachmentId.HasValue)
            {
                ModalResult = ModalResult.OK;
                this.Close();
            }
            else
            {
                Toaster.ShowToast(strings.PhotoRequired, IToastDuration.Medium, IToastType.Warning);
            }
        }

        private void CloseView()
        {
            this.Close();
        }
    }
}
