/*
 * Sends vehicle checks to the server after moving their attached images into separate picture
 * entities. Adding a check first saves any in-memory signature to a file. It then loads the
 * check's image files, posts one picture entity per image, deletes the image files, and only then
 * queues the check itself through the base handler. Each step runs through broadcast messages with
 * callbacks, so the check is queued only after image loading has called back.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Security;
using System;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class VehicleCheckEntityHandler : TwoWayWcfEntityHandler<VehicleCheckEntity>
    {
        public VehicleCheckEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, bool autoSend = true)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, autoSend)
        {
        }

        public override void AddToOutboundQueue(VehicleCheckEntity entity)
        {
            // A non-empty signature is saved as a driver signature file, then cleared from the
            // entity, and the entity is saved again, so the check itself no longer carries the
            // signature bytes.
            if (entity.Signature != null && entity.Signature.Length > 0)
            {
                Broadcast(new SaveFileMessage(new DriverSignatureFile(entity.GetType().Name, entity.VehicleCheckId, -1, entity.Signature), f =>
                {
                    entity.Signature = null;
                    Broadcast(new SaveEntityMessage<VehicleCheckEntity>(entity));
                }));
            }

            Broadcast(new NotificationMessage("## Posted [base.AddToInboundQueue]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            // Picture transfer starts right away and does not wait for the signature save
            // callback; the two run as separate broadcasts.
            TransferPictures(entity, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                // The base queue call runs inside the callback, after the picture entities are
                // broadcast and the image files are deleted.
                base.AddToOutboundQueue(entity);
            });
        }

        public override void DisposeResources(VehicleCheckEntity entity)
        {
            base.DisposeResources(entity);

            var file = new ImageFile(entity.GetType().Name, entity.GetId());
            try
            {
                // Only a DirectoryNotFoundException raised while broadcasting is caught and
                // reported; any other exception propagates.
                Broadcast(new DeleteFileMessage(file));
            }
            catch (DirectoryNotFoundException)
            {
                Broadcast(new NotificationMessage("No images folder found. Nothing disposed of for " + entity.GetType().Name + " #" + entity.GetId().ToString()));
            }
        }

        private void TransferPictures(VehicleCheckEntity entity, Action callback)
        {
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()), images =>
            {
                // A null result means nothing was loaded, but the callback below still runs, so
                // the check is queued anyway.
                if (images != null)
                {
                    foreach (ImageFile image in images)
                    {
                        var pictureEntity = new PictureEntity()
                        {
                            Filename = FileManager.GetFileSystemName(image),
                            OwnerTypeName = image.OwnerTypeName,
                            OwnerId = image.OwnerId,
                            ImageContent = image.Content,
                            OwnerGUID = entity.GUID,
                        };

                        // An image that is neither a photo nor a signature file is posted with
                        // PictureType and PictureSource left at their defaults.
                        if (PhotoFile.IsPhotoFile(image))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.VehicleCheckImage;
                            pictureEntity.PictureSource = PictureSourceEnum.Mobile;
                        }
                        else if (DriverSignatureFile.IsDriverSignatureFile(image))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.DriverSignature;
                            pictureEntity.PictureSource = PictureSourceEnum.Mobile;
                        }

                        Broadcast(new PostEntityMessage<PictureEntity>(pictureEntity));
                    }
                }

                if (callback != null)
                {
                    callback();
                }
            }, true));
        }
    }
}
