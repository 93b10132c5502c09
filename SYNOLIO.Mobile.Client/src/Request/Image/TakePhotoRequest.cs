/*
 * Opens the camera, optionally with lines of text drawn over the image, and returns the photo as
 * bytes or as a stored PhotoFile. Each constructor saves an empty PhotoFile placeholder by
 * broadcast, and the save's completion assigns the saved file and the caller's callback.
 * ExecuteRequest passes the placeholder, overlays and quality to the agent. The agent's reply
 * fills or clears the photo, and CompleteRequest routes the result to whichever callback was set.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Resources;

namespace SYNOLIO.Mobile.Client.Request.Image
{
    public class TakePhotoRequest : Request<ITakePhotoRequestAgent>
    {
        /// <summary>
        /// Most names are aliases that share the value of Low, Normal or High, so only three
        /// distinct values reach the agent. For example, Extreme equals High and Default equals
        /// Normal.
        /// </summary>
        public enum CameraCaptureQuality
        {
            Low,
            Normal,
            High,
            VeryLow = Low,
            Lowest = Low,
            None = Normal,
            Default = Normal,
            Standard = Normal,
            Compromise = Normal,
            OptimiseForStandardUse = Normal,
            Extreme = High
        }

        Action<PhotoFile> standardCallback = null;
        Action<byte[]> photoBytesCallback = null;

        PhotoFile photo = null;

        readonly IList<string> textOverlays;
        /// <summary>
        /// Nullable even though both constructors assign it from a non-nullable parameter.
        /// ExecuteRequest still falls back to Normal if it is empty.
        /// </summary>
        private CameraCaptureQuality? quality;

        /// <summary>
        /// Request the camera be opened to take a photo with the given text (list of strings) superimposed over it
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="textOverlays"></param>
        public TakePhotoRequest(IBroadcastController broadcastController, IController owner, IList<string> textOverlays, CameraCaptureQuality quality, Action<byte[]> callback) : base(broadcastController, owner)
        {
            photo = new PhotoFile();
            // Placeholder for the bytes-only form. It is deleted in CompleteRequest after its
            // content is read.
            photo.Initialise("TEMP", 0);
            photo.SetContent(new byte[] { });
            this.textOverlays = textOverlays;
            this.quality = quality;

            // The bytes callback is assigned only when this save completes, so CompleteRequest
            // calls nothing if the save has not finished by then.
            Broadcast(new SaveFileMessage(photo, file =>
            {
                photo = (PhotoFile)file;
                photoBytesCallback = callback;
            }));
        }

        public TakePhotoRequest(IBroadcastController broadcastController, IController owner, Type ownerType, int ownerId, IList<string> textOverlays, CameraCaptureQuality quality, Action<PhotoFile> callback) : base(broadcastController, owner)
        {
            photo = new PhotoFile();
            photo.Initialise(ownerType.Name, ownerId);
            photo.SetContent(new byte[] { });
            this.textOverlays = textOverlays;
            this.quality = quality;

            Broadcast(new SaveFileMessage(photo, (photoFile) =>
            {
                photo = (PhotoFile)photoFile;
                standardCallback = callback;
            }));
        }

        public override void ExecuteRequest(ITakePhotoRequestAgent agent)
        {
            try
            {
                Action<PhotoFile> callback = (photo) =>
                {
                    // A null reply means the capture was abandoned. The placeholder is deleted
                    // while this.photo still refers to it, and only then is the field cleared.
                    if (photo == null)
                    {
                        Broadcast(new DeleteFileMessage(this.photo));
                    }
                    this.photo = photo;

                    OnRequestExecuted();
                };

                // Ensures the agent always receives a concrete quality value.
                if (!quality.HasValue)
                    quality = CameraCaptureQuality.Normal;

                agent.TakePhoto(OwningView, this.photo, textOverlays, callback, quality.Value);
            }
            catch (Exception ex)
            {
				Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(string.Format(strings.FailedToExecuteTakePhoto, ex.Message), ex));
                throw new Exception("Failed to execute TakePhoto.", ex);
            }
        }

        public override void CompleteRequest()
        {
			if (photoBytesCallback != null)
			{
				byte[] photoBytes = null;
				
				// Null when the capture was abandoned. The caller then receives null bytes and no
				// delete is broadcast.
				if (photo != null)
				{ 
					photoBytes = photo.Content;
					Broadcast(new DeleteFileMessage(this.photo));
				}

				photoBytesCallback(photoBytes);
			}
			else if (standardCallback != null)
			{
				// The file path keeps the saved PhotoFile and does not delete it, since the caller
				// now holds it.
				standardCallback(photo);
			}
        }
    }
}
