/*
 * Captures photos through a camera intent provider and also stamps and compresses image bytes.
 * TakePhoto picks a provider for the current foreground activity. TakePhotoFromProvider then saves
 * an empty PhotoFile to get a path, launches the capture intent, and waits on a messenger-backed
 * TaskCompletionSource for the result that matches requestCode. On success the file is reloaded on
 * a background thread, rotated by its EXIF angle, optionally overlaid with text, compressed and
 * saved again; on cancel the placeholder is deleted. SetPhotoTimestamp is separate: it draws UTC
 * time, local time and either Location or a no-location note onto the given bytes.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using SYNOLIO.GPSMatching;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Request.Image;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity.Mapping;
using GalaSoft.MvvmLight.Messaging;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Application = Android.App.Application;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class ImageService : IImageService
    {
	    /// <summary>
	    /// Set by callers; read only by SetPhotoTimestamp when it builds the location line.
	    /// </summary>
	    public GPSCoordinate Location { get; set; }
	    private readonly IFileManager fileManager;
		private readonly IBroadcastController broadcastController;
		private readonly ICameraIntentProviderFactory cameraProviderFactory;
        
		/// <summary>
		/// Shared between the launch and the messenger callback; each StartActivityForResult
		/// replaces it.
		/// </summary>
		private TaskCompletionSource<ActivityResultEventArgs> _takePhotoCompletionSource;
        /// <summary>
        /// Set on each TakePhoto call and used both to launch the intent and to match its result.
        /// </summary>
        private int requestCode;
        
        public ImageService(IFileManager fileManager, IBroadcastController broadcastController, ICameraIntentProviderFactory cameraProviderFactory)
        {
            this.fileManager = fileManager;
			this.broadcastController = broadcastController;
            this.cameraProviderFactory = cameraProviderFactory;
        }

        public byte[] SetPhotoTimestamp(byte[] photoByteArray)
        {
	        if (photoByteArray != null)
	        {
		        // Each stamp becomes one text line, e.g. the UTC label followed by the short time,
		        // a space and the short date; the location line adds latitude and longitude
		        // separated by ", ".
		        var textStamps = new List<string>
		        {
			        Application.Context.GetString(Resource.String.PhotoStampUTC) + DateTime.UtcNow.ToShortTimeString() + " " + DateTime.UtcNow.ToShortDateString(),
			        Application.Context.GetString(Resource.String.PhotoStampTime) + DateTime.Now.ToShortTimeString() + " " + DateTime.Now.ToShortDateString()
		        };

		        if (IsCurrentLocationValid())
		        {
			        textStamps.Add(Application.Context.GetString(Resource.String.PhotoStampLocation) + this.Location.Lat.ToString() + ", " + this.Location.Lng.ToString());
		        }
		        else
		        {
			        textStamps.Add(Application.Context.GetString(Resource.String.PhotoNoLocation));
		        }

		        photoByteArray = TakePhotoHelper.OverlayPhotoWithText(photoByteArray, textStamps);
	        }
	        // Compression runs on every call, after any overlay.
	        photoByteArray = TakePhotoHelper.CompressPhoto(photoByteArray);
            return photoByteArray;
        }
        
        public async Task<PhotoFile> TakePhoto(string ownerName, int ownerId, List<string> textOverlays = null)
        {
	        // Speak with whatever foreground activity currently fronts the UI.
	        if (CrossCurrentActivity.Current.Activity is not AppCompatActivity contextActivity)
	        {
		        broadcastController.BroadcastMessage(new NotificationMessage("StartCameraCapture was called without a valid context which must be an Android Activity!"));
		        return null;
	        }

	        try
	        {
		        // Next(short.MaxValue) gives 0 to 32766; it is stored in the field that both the
		        // launch and the result handler read.
		        requestCode = new Random().Next(short.MaxValue);
		        var provider = cameraProviderFactory.Resolve(contextActivity);
		        // Broadcasts the chosen provider's type name, so the log shows which capture path
		        // was taken.
		        broadcastController.BroadcastMessage(new NotificationMessage($"ImageService.TakePhoto: using {provider.GetType().Name}"));
		        return await TakePhotoFromProvider(provider, contextActivity, ownerName, ownerId, textOverlays);
	        }
	        catch (Exception ex)
	        {
		        // Any exception during capture produces both of these broadcasts, and TakePhoto
		        // then returns null.
		        broadcastController.BroadcastMessage(new NotificationMessage(ex, "TakePhoto"));
		        broadcastController.BroadcastMessage(new NotificationMessage($"StartCameraCapture failed as no application was found to handle the android.media.action.IMAGE_CAPTURE Intent"));
	        }
	        return null;
        }

        private async Task<PhotoFile> TakePhotoFromProvider(
	        ICameraIntentProvider provider,
	        AppCompatActivity contextActivity,
	        string ownerName,
	        int ownerId,
	        List<string> textOverlays)
        {

		// Pre-register a File row so the provider has a stable file path to
		// write into; this also gives the camera a stable file URI to hand
		// back when it finishes.
		var saveToFile = new PhotoFile();
		saveToFile.Initialise(ownerName, ownerId);
		saveToFile.SetContent(Array.Empty<byte>());
		// The instance returned by Save is used from here on, for the path, for deletion and for
		// the later reload.
		saveToFile = fileManager.Save(saveToFile);
		var filePath = fileManager.GetAbsolutePath(saveToFile);

		var intent = provider.CreateCaptureIntent(contextActivity, filePath);

		// Completes only when the messenger delivers a result carrying this requestCode.
		var result = await StartActivityForResult(contextActivity, intent);
		// Any code other than Ok, including a cancel, deletes the placeholder file and returns
		// null.
		if (result.ResultCode != Result.Ok)
		{
			broadcastController.BroadcastMessage(new NotificationMessage($"Image canceled with result code {result.ResultCode} - request code {requestCode}"));
			await fileManager.DeleteAsync(saveToFile);
			return null;
		}

		broadcastController.BroadcastMessage(new NotificationMessage($"Image received - request code {requestCode}"));

		// Camera may save landscape pixels with an EXIF orientation tag.
		// Apply that rotation here so the bytes are upright from the start.
		// Computed before the background thread runs.
		var rotationDegrees = TakePhotoHelper.GetExifOrientationDegrees(filePath);
			return await CompressAndSaveImage(saveToFile, textOverlays, rotationDegrees);
        }

        private Task<PhotoFile> CompressAndSaveImage(PhotoFile saveToFile, IList<string> textOverlays, int rotationDegrees)
        {
	        // Decoding, rotation, overlay and compression run on the thread pool rather than on
	        // the caller's thread.
	        return Task.Run(() => {
		        IList<PhotoFile> photos;
		        try
		        {
			        // Reloads from storage so the content is what the camera wrote to the path,
			        // not the empty bytes saved earlier.
			        photos = fileManager.Load<PhotoFile>(saveToFile);
			        if (photos == null || photos.Count < 1)
			        {
				        broadcastController.BroadcastMessage(new NotificationMessage("LoadFileMessage<PhotoFile> photos empty"));
				        return null;
			        }
		        }
		        catch (System.Exception ex)
		        {
			        broadcastController.BroadcastMessage(new NotificationMessage("LoadFileMessage<PhotoFile> cancelled or photos empty", ex));
			        return null;
		        }
		        
		        try
		        {
			        var photo = photos[0];

			        // Rotation comes before the overlay, so the text is drawn onto the upright
			        // image.
			        var rotatedImage = TakePhotoHelper.ApplyExifRotation(photo.Content, rotationDegrees);

			        if (textOverlays != null && textOverlays.Any())
			        {
				        rotatedImage = TakePhotoHelper.OverlayPhotoWithText(rotatedImage, textOverlays);
			        }

					var photoByteArray = TakePhotoHelper.CompressPhoto(rotatedImage);

			        // A null result from compression is reported as a decode failure and yields
			        // null.
			        if (photoByteArray == null)
			        {
				        broadcastController.BroadcastMessage(new NotificationMessage(TakePhotoHelper.CameraDecodeFailedMessage));
				        return null;
			        }

			        photo.SetContent(photoByteArray);
			        var savedFile = fileManager.Save(photo);
			        // The logged name joins Prefix, Id and Extension, e.g. prefix P, id 42,
			        // extension jpg gives P42.jpg.
			        broadcastController.BroadcastMessage(new NotificationMessage($"Optimised photo saved:  - {savedFile.Prefix + savedFile.Id.ToString() + "." + savedFile.Extension}"));
			        return photo;
				}
		        catch (Exception e)
		        {
			        broadcastController.BroadcastMessage(new NotificationMessage($"Exception in StartCameraCapture", e));
			        return null;
		        }
	        });
        }
		
        private Task<ActivityResultEventArgs> StartActivityForResult(AppCompatActivity contextActivity, Intent intent)
        {
            _takePhotoCompletionSource = new TaskCompletionSource<ActivityResultEventArgs>();
            // The handler is registered before the launch, so the result cannot arrive before
            // anything is listening for it.
            Messenger.Default.Register<ActivityResultEventArgs>(this, StartActivityForResult);
            contextActivity.StartActivityForResult(intent, requestCode);
            return _takePhotoCompletionSource.Task;
        }

        private void StartActivityForResult(ActivityResultEventArgs args)
        {
            // Results with other request codes are ignored, and the handler stays registered for
            // the matching one.
            if (args.RequestCode == requestCode)
            {
                Messenger.Default.Unregister<ActivityResultEventArgs>(this, StartActivityForResult);
                _takePhotoCompletionSource?.SetResult(args);
            }
        }

        private bool IsCurrentLocationValid()
        {
	        // A location counts only when it exists and its latitude and longitude pass
	        // CoordinateHelper's check.
	        return Location != null
	               && CoordinateHelper.ValidateCoordinate(Location.Lat, Location.Lng);
        }
        
    }
}
