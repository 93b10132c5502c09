/*
 * Takes a photo with the device camera app, which writes straight to the file behind the given
 * PhotoFile. The photo is then reloaded, its EXIF rotation corrected, text overlays optionally
 * drawn, and the result compressed and saved back. TakePhoto wraps the capture so empty results
 * become null with a notification. StartCameraCapture resolves a file path through a broadcast,
 * exposes it through a FileProvider URI, grants camera apps access and listens for the activity
 * result on the MvvmLight messenger. CompressAndSaveImage then does the image processing and
 * returns null on cancellation, an empty load or a failed compression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Broadcast;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using AndroidX.Core.Content;
using File = Java.IO.File;
using Uri = Android.Net.Uri;
using Environment = System.Environment;

namespace SYNOLIO.Mobile.Client.Android.Request.Image
{
    public class TakePhotoRequestAgent : RequestAgent<TakePhotoRequest>, ITakePhotoRequestAgent
    {
        public TakePhotoRequestAgent(IBroadcastController broadcastController,
            IRequestManager requestManager)
            : base(broadcastController, requestManager)
        {

        }

        public void TakePhoto(
            object owner,
            PhotoFile saveToFile,
            IList<string>? textOverlays,
            Action<PhotoFile?> callback,
            TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality = TakePhotoRequest.CameraCaptureQuality.OptimiseForStandardUse)
        {
            // Null content and zero-length content are both treated as failure before the caller
            // sees the result.
            StartCameraCapture(owner, saveToFile, textOverlays, (PhotoFile photo) =>
            {
                if (photo == null || photo.Content == null || photo.Content.Length < 1)
                {
                    Broadcast(new NotificationMessage("Take Photo returned no valid Photo or the Photo had no content"));
                    callback.Invoke(null);
                    return;
                }

                callback.Invoke(photo);
            }, cameraCaptureQuality);
        }

        private void StartCameraCapture(object sender, PhotoFile saveToFile, IList<string>? textOverlays, Action<PhotoFile?> callback, TakePhotoRequest.CameraCaptureQuality cameraCaptureQuality)
        {
            // Only reorders the arguments so that the quality comes before the callback.
            StartCameraCapture(sender, saveToFile, textOverlays, cameraCaptureQuality, callback);
        }

        private void StartCameraCapture(object sender, PhotoFile saveToFile, IList<string>? textOverlays, TakePhotoRequest.CameraCaptureQuality quality, Action<PhotoFile?> callback)
        {
            // Without an Activity owner nothing is launched and the callback is never invoked.
            var contextActivity = sender as Activity;
            if (contextActivity == null)
            {
                Broadcast(new NotificationMessage(
                    "StartCameraCapture was called without a valid context which must be an Android Activity!"));
                return;
            }
            try
            {
                var intent = new Intent(MediaStore.ActionImageCapture);

                // The capture intent needs a real path, so the rest of the setup runs inside the
                // callback that supplies the file system path for saveToFile.
                Broadcast(new GetFileSystemPathMessage(saveToFile, filePath =>
                {
                    File photoFile = new(filePath);
                    // The authority is the package name plus ".fileprovider". It must match a
                    // provider declared by the app for GetUriForFile to succeed.
                    var photoUri = FileProvider.GetUriForFile(contextActivity, $"{contextActivity.PackageName}.fileprovider", photoFile);
                    intent.PutExtra(MediaStore.ExtraOutput, photoUri);

                    intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

                    // Each activity that can handle the capture intent is granted read and write
                    // access to the URI explicitly, on top of the flags set on the intent.
                    foreach (var resolveInfo in contextActivity.PackageManager.QueryIntentActivities(intent,
                                 PackageInfoFlags.MatchDefaultOnly))
                    {
                        var packageName = resolveInfo.ActivityInfo.PackageName;
                        contextActivity.GrantUriPermission(packageName, photoUri,
                            ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    }

                    // A random code from 0 to 32766 identifies this capture among activity
                    // results.
                    int requestCode = new Random().Next(Int16.MaxValue);
                    // The registration is keyed on this agent. The notification below is sent for
                    // every activity result received, but only a matching request code triggers
                    // processing. Unregister then removes all of this agent's
                    // ActivityResultEventArgs registrations.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ActivityResultEventArgs>(this, (args) =>
                    {
                        Broadcast(new NotificationMessage($"Image received - request code {requestCode}"));

                        if (args.RequestCode == requestCode)
                        {
                            // Orientation is read from the file the camera wrote, before the photo
                            // is reloaded and rewritten.
                            var rotationDegrees = TakePhotoHelper.GetExifOrientationDegrees(filePath);

                            CompressAndSaveImage(args, saveToFile, textOverlays, rotationDegrees, callback);

                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<ActivityResultEventArgs>(this);
                        }
                    }, true);


                    contextActivity.StartActivityForResult(intent, requestCode);
                }));
            }
            catch (Exception ex)
            {
                // Both the caught exception and a fixed message about the missing capture handler
                // are broadcast.
                Broadcast(new NotificationMessage(ex, "StartCameraCapture"));
                Broadcast(new NotificationMessage(
                    "StartCameraCapture failed as no application was found to handle the android.media.action.IMAGE_CAPTURE Intent"));
            }
        }

        private void CompressAndSaveImage(ActivityResultEventArgs e, PhotoFile saveToFile, IList<string>? textOverlays, int rotationDegrees, Action<PhotoFile?> callback)
        {
            try
            {
                Broadcast(new LoadFileMessage<PhotoFile>(saveToFile, (photos) =>
                {
                    // The result code is checked only after the file has been loaded, so a
                    // cancelled capture still performs the load before returning null.
                    if (e.ResultCode == global::Android.App.Result.Canceled
                        || photos == null
                        || photos.Count < 1)
                    {
                        Broadcast(new NotificationMessage("LoadFileMessage<PhotoFile> cancelled or photos empty"));
                        callback.Invoke(null);
                        return;
                    }

                    var photo = photos[0];

                    // Rotation is applied first, so any overlay text is drawn on the rotated
                    // image.
                    var content = TakePhotoHelper.ApplyExifRotation(photo.Content, rotationDegrees);

                    if (textOverlays != null && textOverlays.Any())
                    {
                        content = TakePhotoHelper.OverlayPhotoWithText(content, textOverlays);
                    }

                    // A null result from compression is treated as a failed decode and reported
                    // with the helper's message.
                    var bytes = TakePhotoHelper.CompressPhoto(content);

                    if (bytes == null)
                    {
                        Broadcast(new NotificationMessage(TakePhotoHelper.CameraDecodeFailedMessage));

                        callback.Invoke(null);
                        return;
                    }

                    photo.SetContent(bytes);

                    Broadcast(new SaveFileMessage<PhotoFile>(photo, (photoFile) =>
                    {
                        Broadcast(new NotificationMessage("Optimised photo saved:  - " + $"{photoFile.Prefix}{photoFile.Id}.{photoFile.Extension}"));
                    }));

                    // The caller receives the photo right after the save is broadcast, without
                    // waiting for the save's completion handler.
                    callback.Invoke(photo);
                }, true));
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage("Exception in StartCameraCapture", ex));
            }
        }

        [Obsolete("This method is obsolete due to not returning accurate number of availableActivities in queryIntentActivities. The cause might be limited access for some devices causing it to return 0 and deprecation of queryIntentActivities")]
        private bool IsThereAnAppToTakePictures(Activity context)
        {
            // Reports whether any activity resolves the image capture intent with the default-only
            // match flag.
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            var availableActivities = context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

            if (availableActivities != null && availableActivities.Count > 0)
                return true;
            return false;
        }
    }
}
