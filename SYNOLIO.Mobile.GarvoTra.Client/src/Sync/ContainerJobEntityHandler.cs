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
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Handles container jobs as a parent with detail children. On completion or rejection it
    /// uploads the job's image files as picture entities, uploads scanned manifest labels when a
    /// manifest is required, and then deletes the local images for the job.
    /// </summary>
    public class ContainerJobEntityHandler : ParentStatusAwareTwoWayWcfEntityHandler<ContainerJobEntity, ContainerJobDetailEntity>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ContainerJobEntityHandler class with the specified dependencies,
        /// including communication and local data management components.
        /// </summary>
        /// <param name="broadcastController">An object that manages event broadcasting and notification to interested parties. Cannot be null.</param>
        /// <param name="dataManager">An object responsible for managing local data storage and retrieval. Cannot be null.</param>
        /// <param name="serverAddress">The base URL of the web service to which requests are sent. Must be a valid, non-null string.</param>
        /// <param name="deviceName">The unique identifier or name of the device interacting with the web service. Cannot be null.</param>
        /// <param name="applicationVersion">The version of the mobile application making requests. Cannot be null.</param>
        /// <param name="authToken">The authentication token used to authorize requests to the web service. Cannot be null.</param>
        /// <param name="sendSeparately">true to send outbound items to the web service one at a time; otherwise, false to send in bulk according to concurrency
        /// settings.</param>
        /// <param name="stringEncrypter">An object responsible for encrypting and decrypting string data as needed for communication. Cannot be null.</param>
        /// <param name="containerJobDetailHandler">The handler responsible for processing child entities associated with the primary entity. Cannot be null.</param>
        public ContainerJobEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, StatusAwareTwoWayWcfEntityHandler<ContainerJobDetailEntity> containerJobDetailHandler) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, containerJobDetailHandler)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Completes the specified container job entity, transferring any associated signatures to dedicated picture entities or saving them as files, 
        /// and finalizing related resources and state changes.
        /// </summary>
        /// <remarks>This method ensures that all signature images on the job are properly stored, either as picture entities 
        /// or as files, depending on the configuration. It also manages related resources and broadcasts completion notifications to interested parties. 
        /// If the job entity carries no signatures, those steps are skipped.
        /// </remarks>
        /// <param name="entity">The container job entity to complete. Cannot be null. The entity may contain customer or driver signature
        /// images, which will be transferred and associated with the job as specified by its configuration.</param>
        public override void Complete(ContainerJobEntity entity)
        {
            // A null or empty signature array means nothing was captured, so this block is skipped
            // and any not-captured reason already on the job stays as it is.
            if (entity.CustomerSignature != null && entity.CustomerSignature.Length > 0)
            {
                // Inline sending turns the signature into a picture entity carried on the job.
                // Otherwise the bytes are written to a signature file, which TransferPictures
                // later picks up and posts on its own.
                if (entity.SendSignaturesInlineWithJob)
                {
                    CreatePictureEntity(entity, entity.CustomerSignature, PictureSourceEnum.Customer);
                }
                else
                {
                    // A signature exists, so the not-captured reason is cleared before the file is
                    // saved and the job is re-saved in the callback.
                    entity.CustomerSignatureNotCapturedReasonId = null;

                    // The job is saved only inside the file-save callback, after its bytes are on
                    // disk. Clearing the signature there keeps the image from being lost if the
                    // file write never completes. The -1 is passed through unchanged to the file
                    // constructor.
                    Broadcast(new SaveFileMessage(new CustomerSignatureFile(entity.GetType().Name, entity.JobId, -1, entity.CustomerSignature), (file) =>
                    {
                        entity.CustomerSignature = null;
                        Broadcast(new SaveEntityMessage<ContainerJobEntity>(entity));
                    }));
                }
            }

            // This mirrors the customer signature branch for the driver. The two signatures are
            // handled independently, so a job can carry either one, both or neither.
            if (entity.DriverSignature != null && entity.DriverSignature.Length > 0)
            {
                if (entity.SendSignaturesInlineWithJob)
                {
                    CreatePictureEntity(entity, entity.DriverSignature, PictureSourceEnum.Driver);
                }
                else
                {
                    entity.DriverSignatureNotCapturedReasonId = null;

                    // The driver signature array is cleared and the job re-saved only after the
                    // file has been written.
                    Broadcast(new SaveFileMessage(new DriverSignatureFile(entity.GetType().Name, entity.JobId, -1, entity.DriverSignature), (file) =>
                    {
                        entity.DriverSignature = null;
                        Broadcast(new SaveEntityMessage<ContainerJobEntity>(entity));
                    }));
                }
            }

            // A blank delivered tag is sent as no tag
            if (string.IsNullOrWhiteSpace(entity.DeliveredTag))
            {
                entity.DeliveredTag = null;
            }

            // The base completion runs only after the signatures have been moved and the blank tag
            // normalised, so it sees the cleaned entity.
            base.Complete(entity);
            Broadcast(new NotificationMessage("## Complete [base.Complete]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            // This diagnostic records the local time zone and the DateTimeKind of the on-site
            // times, which helps trace shifts between local and UTC time. A missing time is
            // printed as NULL.
            Broadcast(new NotificationMessage($"[Time Zone={System.TimeZone.CurrentTimeZone.StandardName}] [Start Time={(entity.TimeInCustomerSite.HasValue ? entity.TimeInCustomerSite.Value.ToString() : "NULL")}]  [Start Time Kind={(entity.TimeInCustomerSite.HasValue ? entity.TimeInCustomerSite.Value.Kind.ToString() : "NULL")}]  [End Time={(entity.TimeOutCustomerSite.HasValue ? entity.TimeOutCustomerSite.Value.ToString() : "NULL")}] [End Time Kind={(entity.TimeOutCustomerSite.HasValue ? entity.TimeOutCustomerSite.Value.Kind.ToString() : "NULL")}]"));

            // Labels and resource disposal run inside the callback, so the local images are
            // deleted only after every picture post has been broadcast. Deleting them earlier
            // would leave nothing for the upload to load.
            TransferPictures(entity, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));

                // also send labels on behalf of the job in case they aren't sent on their own. 
                if (entity.IsManifestRequired)
                {
                    // Labels are posted here only when a manifest is required. Labels for other
                    // jobs are left for their own sending path.
                    TransferLabels(entity);
                    Broadcast(new NotificationMessage("## Complete [Transferred Labels]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                }

                // This deletes the job's local image folder and must stay after the picture posts
                // above.
                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Rejects the specified container job entity, performing any necessary clean-up and notification actions.
        /// </summary>
        /// <remarks>This method prepares the container job entity for handling after its rejection, including resetting certain
        /// properties and transferring related pictures. It also disposes of resources associated with the entity. This method should be called when a job
        /// must be rejected and processed accordingly.</remarks>
        /// <param name="entity">The container job entity to be rejected. Must not be null.</param>
        public override void Reject(ContainerJobEntity entity)
        {
            // A blank delivered tag is sent as no tag
            if (string.IsNullOrWhiteSpace(entity.DeliveredTag))
            {
                entity.DeliveredTag = null;
            }

            // The base rejection runs first. Pictures taken before the rejection are still
            // uploaded, and local images are then deleted the same way as on completion.
            base.Reject(entity);
            Broadcast(new NotificationMessage("## Reject [base.Reject]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            TransferPictures(entity, () =>
            {
                // The notification text says Complete even though this is the reject path.
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));

                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Releases the resources associated with the specified container job entity, including its image files.
        /// </summary>
        /// <remarks>If the image folder does not exist, a notification is broadcast instead.</remarks>
        /// <param name="entity">The container job entity whose resources are to be disposed. Must not be null.</param>
        public override void DisposeResources(ContainerJobEntity entity)
        {
            // The base cleanup runs before the job's image folder is deleted.
            base.DisposeResources(entity);

            // The ImageFile is keyed by the entity type name and id, the same key TransferPictures
            // loads from, so this targets the folder that was just uploaded.
            var images = new ImageFile(entity.GetType().Name, entity.GetId());
            try
            {
                // A missing folder, such as a job with no photos or signatures, is reported as a
                // notification rather than thrown. Other exceptions still propagate.
                Broadcast(new DeleteFileMessage(images));
            }
            catch (DirectoryNotFoundException)
            {
                Broadcast(new NotificationMessage("No images folder found. Nothing disposed of for " + entity.GetType().Name + " #" + entity.GetId().ToString()));
            }
        }

        /// <summary>
        /// Wraps raw signature bytes in a PictureEntity attached to the job, clears the raw array,
        /// and re-saves the job. Only the Customer and Driver sources are handled; any other source
        /// leaves the job unchanged apart from the save.
        /// </summary>
        private void CreatePictureEntity(ContainerJobEntity job, byte[] pictureContent, PictureSourceEnum source)
        {
            // The file name is the site name followed by the current tick count. For example, site
            // "North" gives "North638...". A job with a null site name yields just the ticks.
            var custSigPicEntity = new PictureEntity
            {
                Filename = $"{job.SiteName}{System.DateTime.Now.Ticks}",
                ImageContent = pictureContent,
                PictureType = PictureTypeEnum.Signature,
                OwnerTypeName = "ContainerJobEntity",
                OwnerId = job.JobId
            };

            // create the picture entity for the job
            if (source == PictureSourceEnum.Customer)
            {
                custSigPicEntity.PictureSource = PictureSourceEnum.Customer;
                custSigPicEntity.Description = job.CustomerSignatureName;
                job.CustomerSignaturePicture = custSigPicEntity;
                job.CustomerSignature = null;
            }
            else if (source == PictureSourceEnum.Driver)
            {
                custSigPicEntity.PictureSource = PictureSourceEnum.Driver;
                custSigPicEntity.Description = job.DriverSignatureName;
                job.DriverSignaturePicture = custSigPicEntity;
                job.DriverSignature = null;
            }

            Broadcast(new SaveEntityMessage<ContainerJobEntity>(job));
        }

        /// <summary>
        /// Transfers all images associated with the specified container job entity to the server for storage or further
        /// processing.
        /// </summary>
        /// <remarks>This method is intended to handle the transfer of image files related to container jobs. After all images are transferred, the
        /// specified callback is invoked to indicate completion.</remarks>
        /// <param name="entity">The container job entity whose images are to be transferred. Cannot be null.</param>
        /// <param name="callback">An optional action to invoke after all images have been successfully transferred. May be null if no callback is
        /// required.</param>
        private void TransferPictures(ContainerJobEntity entity, Action callback)
        {
            // The true flag is passed through to the load message unchanged. The callback runs
            // inside the load response whether or not any images were found, so completion never
            // stalls on an empty folder.
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()), (images) =>
            {
                // A null result skips straight to the callback. Photo checks come before signature
                // checks, so a file matching both is treated as a photo.
                if (images != null)
                {
                    foreach (var image in images)
                    {
                        // Convert the image file into a PictureEntity
                        var imageEntity = new PictureEntity
                        {
                            Filename = FileManager.GetFileSystemName(image),
                            OwnerTypeName = image.OwnerTypeName,
                            OwnerId = image.OwnerId,
                            ImageContent = image.Content,
                            OwnerGUID = entity.GUID,
                        };

                        // A file matching none of the three checks is still posted, with no
                        // picture type or source set.
                        if (PhotoFile.IsPhotoFile(image))
                        {
                            imageEntity.PictureType = PictureTypeEnum.Picture;
                            imageEntity.PictureSource = PictureSourceEnum.Driver;
                        }
                        else if (CustomerSignatureFile.IsCustomerSignatureFile(image))
                        {
                            imageEntity.PictureType = PictureTypeEnum.Signature;
                            imageEntity.PictureSource = PictureSourceEnum.Customer;
                            imageEntity.Description = entity.CustomerSignatureName;
                        }
                        else if (DriverSignatureFile.IsDriverSignatureFile(image))
                        {
                            imageEntity.PictureType = PictureTypeEnum.Signature;
                            imageEntity.PictureSource = PictureSourceEnum.Driver;
                            imageEntity.Description = entity.DriverSignatureName;
                        }

                            // Each picture is posted separately. The owner GUID ties the picture
                            // to the job even when the job's id changes on the server.
                            Broadcast(new PostEntityMessage<PictureEntity>(imageEntity));
                    }
                }

                // The callback runs after the posts have been broadcast, not after the server
                // confirms them.
                if (callback != null)
                    callback();
            }, true));
        }

        /// <summary>
        /// Plans to transfer all labels associated with the specified container job entity to the server.
        /// </summary>
        /// <param name="entity">The container job entity whose labels are to be transferred. Cannot be null.</param>
        private void TransferLabels(ContainerJobEntity entity)
        {
            //find and send any manifest labels assocated with this job
            Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true, (labels) =>
            {
                // A label must belong to the same site and the same job, and must have a scan
                // date. Labels that were never scanned are never sent.
                foreach (var scannedLabel in labels.Where(x => x.CustomerSiteId == entity.CustomerSiteId && x.ScannedDate.HasValue && entity.JobId == x.JobId))//if we are using the same label for more than one job in a single run then use the location to differentiate
                {
                    Broadcast(new PostEntityMessage<ManifestLabelEntity>(scannedLabel));
                }
            }));
        }

        #endregion
    }

    /// <summary>
    /// Download-only handler for container types. The true passed to the base constructor is handed
    /// on unchanged.
    /// </summary>
    public class ContainerTypeEntityHandler : InboundWcfEntityHandler<ContainerTypeEntity>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ContainerTypeEntityHandler class with the specified dependencies and
        /// configuration for communication with the web service.
        /// </summary>
        /// <param name="broadcastController">An object that manages event broadcasting and notification to interested parties. Cannot be null.</param>
        /// <param name="dataManager">An object responsible for managing local data storage and retrieval. Cannot be null.</param>
        /// <param name="serverAddress">The base URL of the web service to which requests are sent. Must be a valid, non-null string.</param>
        /// <param name="deviceName">The unique identifier or name of the device interacting with the web service. Cannot be null.</param>
        /// <param name="applicationVersion">The version of the application making requests. Cannot be null.</param>
        /// <param name="authToken">The authentication token used to authorize requests to the web service. Cannot be null.</param>
        /// <param name="stringEncrypter">An object responsible for encrypting and decrypting string data as needed for communication. Cannot be null.</param>
        public ContainerTypeEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter) : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, true)
        {        
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a list of container type entities from the web service.
        /// </summary>
        /// <remarks>This method delegates to the base implementation, ignoring the request
        /// parameters.</remarks>
        /// <param name="requestParameters">An object containing parameters that influence the request for inbound entities. Ignored.</param>
        /// <returns>A list of ContainerTypeEntity objects retrieved from the web service.</returns>
        public override IList<ContainerTypeEntity> PullInboundEntities(object requestParameters)
        {
            // Request parameters are always replaced with null, so every pull fetches the full
            // container type list.
            return base.PullInboundEntities(null);
        }

        #endregion
    }
}
