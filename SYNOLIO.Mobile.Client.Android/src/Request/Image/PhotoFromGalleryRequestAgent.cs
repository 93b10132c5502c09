/*
 * Lets the user pick an image through the Android content chooser, re-encodes it as JPEG and
 * stores it in the given PhotoFile. GetPhoto wraps the private picker so that empty results are
 * reported and turned into null. StartGalleryCapture checks the owner, subscribes to the owner's
 * activity-result event and launches the chooser. The picked image reaches the caller only from
 * the completion handler of the save broadcast.
 */
using System;
using System.IO;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Environment = System.Environment;

namespace SYNOLIO.Mobile.Client.Android.Request.Image
{
    public class PhotoFromGalleryRequestAgent : RequestAgent<PhotoFromGalleryRequest>, IPhotoFromGalleryRequestAgent
    {
        public PhotoFromGalleryRequestAgent(IBroadcastController broadcastController,
            IRequestManager requestManager)
            : base(broadcastController, requestManager)
        {

        }

        public void GetPhoto(
            object owner,
            PhotoFile saveToFile,
            Action<PhotoFile> callback)
        {
            StartGalleryCapture(owner, saveToFile, (PhotoFile photo) =>
            {
                // A null file and zero-length content both count as failure: a notification is
                // broadcast and the caller gets null.
                if (photo == null || photo.Content == null || photo.Content.Length < 1)
                {
                    Broadcast(new NotificationMessage(
                        "GetPhoto returned no valid Photo or the Photo had no content"));
                    callback.Invoke(null);
                    return;
                }

                callback.Invoke(photo);
            });
        }

        private void StartGalleryCapture(object sender, PhotoFile saveToFile, Action<PhotoFile> callback)
        {
            // The owner must be an Activity, to launch the chooser and read the content resolver,
            // and also an IActivityResultExporter, to receive the result. Failing either check
            // broadcasts a message and never invokes the callback.
            var contextActivity = sender as Activity;
            if (contextActivity == null)
            {
                Broadcast(new NotificationMessage(
                    "StartGalleryCapture was called without a valid context which must be an Android Activity!"));
                return;
            }
            var attacher = sender as IActivityResultExporter;
            if (attacher == null)
            {
                Broadcast(new NotificationMessage(
                    "StartGalleryCapture was called without a valid context which must implement IActivityResultExporter!"));
                return;
            }

            var intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            // A random code from 0 to 32766 lets the handler ignore results that belong to other
            // activity launches.
            int requestCode = new Random().Next(Int16.MaxValue);

            EventHandler<ActivityResultEventArgs> handleResult = (_sender, e) =>
            {
                if (e.RequestCode == requestCode)
                {
                    // A cancelled pick, or one without a content URI, yields null.
                    if (e.ResultCode == Result.Ok && e.Data.Data != null)
                    {
#pragma warning disable CA1422 // Validate platform compatibility
                        var bitmap = MediaStore.Images.Media.GetBitmap(contextActivity.ContentResolver, e.Data.Data);
                        var stream = new MemoryStream();
                        // Quality 90 on the 0 to 100 scale; the whole encoded image is held in
                        // memory before it is copied into the file.
                        bitmap.Compress(global::Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, stream);
                        var bytes = stream.ToArray();
#pragma warning restore CA1422 // Validate platform compatibility

                        saveToFile.SetContent(bytes);

                        // The callback is handed saveToFile itself rather than the argument passed
                        // to the save completion.
                        Broadcast(new SaveFileMessage(saveToFile, (file) => 
                        {
                            callback.Invoke(saveToFile);
                        }));
                    }
                    else
                    {
                        callback.Invoke(null);
                    }
                }
            };
            // Subscribed before the chooser starts, so the result cannot arrive while nothing is
            // listening.
            attacher.ActivityComplete += handleResult;

            contextActivity.StartActivityForResult(Intent.CreateChooser(intent, "Select Image"), requestCode);
        }
    }
}
