using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System;
using System.IO;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Handles synchronization and transfer operations for disposal trip entities within the mobile client application, 
    /// including management of attached pictures and related resources.
    /// </summary>
    /// <remarks>
    /// Use this class to coordinate the transfer, synchronization, and cleanup of disposal trip data and its associated images 
    /// between the local device and backend services. The handler facilitates queuing entities for outbound transfer, 
    /// retrieving attached pictures, and disposing of unnecessary resources after synchronization. 
    /// All operations are designed to support reliable data exchange, minimize local storage usage, and robustly manage
    /// communication events via the broadcast controller.
    /// </remarks>
    public class DisposalTripEntityHandler : TwoWayWcfEntityHandler<DisposalTripEntity>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DisposalTripEntityHandler class using the specified broadcast controller,
        /// local data manager, web service URL, device, application version, authentication token, and encryption
        /// strategy.
        /// </summary>
        /// <param name="broadcastController">The broadcast controller responsible for message distribution within the handler. Cannot be null.</param>
        /// <param name="dataManager">The local data manager used to handle persistence and retrieval of entities. Cannot be null.</param>
        /// <param name="serverAddress">The base URL of the web service endpoint. Must be a valid, non-null string for handler operations.</param>
        /// <param name="deviceName">The device identifier or object representing the current device instance. Used for device-specific operations.</param>
        /// <param name="applicationVersion">The version string of the application. Used for compatibility checks and protocol negotiation.</param>
        /// <param name="authToken">The authentication token for secure communication with the web service. Cannot be null.</param>
        /// <param name="sendSeparately">true to send outbound items to the web service one at a time; otherwise, false to send in bulk according to configured
        /// concurrency settings.</param>
        /// <param name="stringEncrypter">The encryptor used to protect sensitive string data sent to or received from the web service. Cannot be null.</param>
        /// <param name="autoSend">true if downloading inbound entities to the device is required; otherwise, false if the handler should operate in
        /// upload-only mode.</param>
        public DisposalTripEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, bool autoSend = true) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, autoSend)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified disposal trip entity to the outbound processing queue and transfers its associated
        /// pictures.
        /// </summary>
        /// <remarks>Once the pictures are transferred, the entity's resources are disposed and the entity is
        /// queued through the base implementation.</remarks>
        /// <param name="entity">The disposal trip entity to be added to the outbound queue. Cannot be null.</param>
        public override void AddToOutboundQueue(DisposalTripEntity entity)
        {
            // Set the no signature reason to null if a signature has been provided - we can work out the equivalent (no signature or customer refused
            // to sign) using the IsSignatureCaptured flag
            if (entity.IsSignatureCaptured)
            {
                // When a signature was captured, the no-signature reason is redundant because
                // IsSignatureCaptured already conveys it. The reason is cleared and the trip
                // re-saved before queuing.
                entity.NoSignatureReasonId = null;
                Broadcast(new SaveEntityMessage<DisposalTripEntity>(entity));
            }

            // The label says AddToInboundQueue, but this point is reached before the outbound
            // queueing below.
            Broadcast(new NotificationMessage("## Posted [base.AddToInboundQueue]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));

            // The trip is queued only in the callback, after its pictures have been posted and its
            // local images deleted. If the image load never calls back, the trip is never queued.
            TransferPictures(entity, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));

                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                // Queuing happens last, after the local images have been deleted.
                base.AddToOutboundQueue(entity);
            });
        }

        /// <summary>
        /// Disposes of system resources used by the specified disposal trip entity, including associated image files.
        /// </summary>
        /// <remarks>This method should be called when the disposal trip entity is no longer needed to
        /// release all associated resources. If the image folder does not exist, a notification is broadcast but no
        /// exception is thrown.</remarks>
        /// <param name="entity">The disposal trip entity whose resources are to be released. Cannot be null.</param>
        public override void DisposeResources(DisposalTripEntity entity)
        {
            // The base cleanup runs first, then the trip's image folder keyed by type name and id
            // is deleted.
            base.DisposeResources(entity);

            var images = new ImageFile(entity.GetType().Name, entity.GetId());
            try
            {
                // A missing image folder is reported as a notification instead of failing the
                // queueing step. Other exceptions propagate out of the callback.
                Broadcast(new DeleteFileMessage(images));
            }
            catch (DirectoryNotFoundException)
            {
                Broadcast(new NotificationMessage("No images folder found. Nothing disposed of for " + entity.GetType().Name + " #" + entity.GetId().ToString()));
            }

        }

        /// <summary>
        /// Transfers all photo and signature files associated with the specified disposal trip entity and invokes the
        /// provided callback upon completion.
        /// </summary>
        /// <remarks>If the entity has no associated image files, the callback is invoked without any
        /// transfer operations.</remarks>
        /// <param name="entity">The disposal trip entity whose photo and signature files are to be transferred. Cannot be null.</param>
        /// <param name="callback">A method to be called after all transfer operations are complete. May be null if no callback is required.</param>
        private void TransferPictures(DisposalTripEntity entity, Action callback)
        {
            // This loads every image stored under the trip's type name and id. The callback runs
            // even when none are found.
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()), (images) =>
            {
                if (images != null && images.Count > 0)
                {
                    foreach (var image in images)
                    {
                        // Convert the image file into PictureEntity
                        var imageEntity = new PictureEntity
                        {
                            Filename = FileManager.GetFileSystemName(image),
                            OwnerTypeName = image.OwnerTypeName,
                            OwnerId = image.OwnerId,
                            ImageContent = image.Content,
                            OwnerGUID = entity.GUID,
                        };

                        // The signature check comes before the photo check, the reverse of the
                        // container job order. A customer signature gets the disposal-specific
                        // picture type and the trip's signature name.
                        if (CustomerSignatureFile.IsCustomerSignatureFile(image))
                        {
                            imageEntity.PictureType = PictureTypeEnum.ResourceDisposalCustomerSignature;
                            imageEntity.PictureSource = PictureSourceEnum.Customer;
                            imageEntity.Description = entity.SignatureName;
                        }
                        else if (PhotoFile.IsPhotoFile(image))
                        {
                            imageEntity.PictureType = PictureTypeEnum.Picture;
                            imageEntity.PictureSource = PictureSourceEnum.Driver;
                        }

                        // Files matching neither check are still posted, without a picture type or
                        // source.
                        Broadcast(new PostEntityMessage<PictureEntity>(imageEntity));
                    }
                }

                // This runs after all posts have been broadcast, including when there were no
                // images, so queuing always proceeds.
                if (callback != null)
                    callback();

            },true));
        }
        #endregion
    }
}
