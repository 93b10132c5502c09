/*
 * Lets the user pick a photo from the gallery and returns it either as raw bytes or as a stored
 * PhotoFile. Each constructor builds an empty PhotoFile placeholder and broadcasts a save for it.
 * Only in that save's completion does it take the saved file and the caller's callback.
 * ExecuteRequest hands the placeholder to the agent, the agent's reply replaces it, and
 * CompleteRequest picks the bytes path or the file path depending on which callback was set.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Notification;
using SYNOLIO.Mobile.Client.Resources;

namespace SYNOLIO.Mobile.Client.Request.Image
{
    public class PhotoFromGalleryRequest : Request<IPhotoFromGalleryRequestAgent>
    {
        /// <summary>
        /// Only one of these is ever assigned, by whichever constructor ran, and only inside the
        /// save completion. If neither is set when CompleteRequest runs, the caller is not called
        /// back.
        /// </summary>
        Action<PhotoFile> standardCallback = null;
        Action<byte[]> photoBytesCallback = null;

        PhotoFile photo = null;

        public PhotoFromGalleryRequest(IBroadcastController broadcastController, IController owner, Action<byte[]> callback) : base(broadcastController, owner)
        {
            photo = new PhotoFile();
            // The bytes-only form labels its placeholder with fixed values. Its file is deleted
            // once the bytes have been read in CompleteRequest.
            photo.Initialise("TEMP", 0);
            photo.SetContent(new byte[] { });

            Broadcast(new SaveFileMessage(photo, file =>
            {
                photo = (PhotoFile)file;
                photoBytesCallback = callback;
            }));
        }

        public PhotoFromGalleryRequest(IBroadcastController broadcastController, IController owner, Type ownerType, int ownerId, Action<PhotoFile> callback) : base(broadcastController, owner)
        {
            photo = new PhotoFile();
            // The file is tagged with the owner's type name and id, for example a type named Job
            // with id 42 gives ("Job", 42).
            photo.Initialise(ownerType.Name, ownerId);
            photo.SetContent(new byte[] { });

            Broadcast(new SaveFileMessage(photo, (photoFile) =>
            {
                photo = (PhotoFile)photoFile;
                standardCallback = callback;
            }));
        }

        public override void ExecuteRequest(IPhotoFromGalleryRequestAgent agent)
        {
            try
            {
                Action<PhotoFile> callback = (photo) =>
                {
                    // A null reply means no picture was chosen. The saved placeholder, still held
                    // in this.photo, is deleted before the field is overwritten with null.
                    if (photo == null)
                    {
                        Broadcast(new DeleteFileMessage(this.photo));
                    }
                    this.photo = photo;

                    OnRequestExecuted();
                };

                agent.GetPhoto(OwningView, this.photo, callback);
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
		
		        // When nothing was chosen, photo is null, so there is no file to delete and the
		        // callback receives null.
		        if (photo != null)
		        {
			        photoBytes = photo.Content;
			        // The temporary file is removed after its content is read, because the bytes
			        // caller never receives the file itself.
			        Broadcast(new DeleteFileMessage(this.photo));
		        }
		
		        photoBytesCallback(photoBytes);
	        }
	        else if (standardCallback != null)
	        {
	        	standardCallback(photo);
	        }
        }
    }
}
