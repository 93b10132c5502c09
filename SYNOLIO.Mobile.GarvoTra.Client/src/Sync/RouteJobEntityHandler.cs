/*
 * Handles two-way sync of route jobs, and routes every side effect through Broadcast messages.
 * Complete first prepares the job: signature bytes become picture entities on the job or separate
 * signature files, and a container-return job is cut down to its return work item. It then calls
 * the base completion. Complete and Reject both end the same way: the image files stored under the
 * job are loaded and posted as picture entities, the photos of its container work items are sent
 * as well, and the callback then deletes the job's image folder.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Uses RouteJobEntity as the entity type for the generic status-aware base, and plugs in a
    /// route-job inbound handler for the server-to-device direction.
    /// </summary>
    public class RouteJobEntityHandler : StatusAwareTwoWayWcfEntityHandler<RouteJobEntity>
    {
        /// <summary>
        /// The inbound handler gets the same connection, auth and encryption arguments as the
        /// outbound base, except sendSeparately.
        /// </summary>
        public RouteJobEntityHandler(IBroadcastController broadcastController,
                                     ILocalDataManager dataManager,
                                     string serverAddress,
                                     string deviceName,
                                     string applicationVersion,
                                     AuthenticationToken authToken,
                                     bool sendSeparately,
                                     IStringEncryptor stringEncrypter,
                                     string username) :
            base(broadcastController,
                 dataManager,
                 serverAddress,
                 deviceName,
                 applicationVersion,
                 authToken,
                 sendSeparately,
                 stringEncrypter,
                 new RouteJobInboundEntityHandler<RouteJobEntity>(broadcastController,
                                                     dataManager,
                                                     serverAddress,
                                                     deviceName,
                                                     applicationVersion,
                                                     authToken,
                                                     stringEncrypter))
        {
            // Runs after the base constructor, so it overrides any value the base set.
            InboundRequestParameters = null;
        }

        public override void Complete(RouteJobEntity item)
        {
            // A null signature makes `?.Length > 0` evaluate to false, so the block is skipped for
            // both null and empty arrays. It is also skipped when the immediate-sync flag is set.
            if (item.CustomerSignature?.Length > 0 && !item.ImmidiateSyncCustomerSignature)
            {
                // Inline mode attaches the bytes to the job as a PictureEntity. The other mode
                // writes them to a CustomerSignatureFile and clears the bytes from the job only
                // after the save callback fires.
                if (item.SendSignaturesInlineWithJob)
                {
                    CreatePictureEntity(item, item.CustomerSignature, PictureSourceEnum.CustomerSignature);
                }
                else
                {
                    // Clears the no-signature reason, since a signature exists. The job is
                    // re-saved inside the file callback, so the record keeps the raw bytes until
                    // the file is written.
                    item.CustomerNoSignatureReasonId = null;
                    Broadcast(new SaveFileMessage(new CustomerSignatureFile(item.GetType().Name, item.RouteJobId, -1, item.CustomerSignature), (SYNOLIO.Mobile.Client.IO.File file) =>
                    {
                        item.CustomerSignature = null;
                        Broadcast(new SaveEntityMessage<RouteJobEntity>(item, null, null));
                    }));
                }
            }

            // Mirrors the customer block for the driver signature, and is gated by the same
            // immediate-sync flag.
            if (item.DriverSignature?.Length > 0 && !item.ImmidiateSyncCustomerSignature)
            {
                if (item.SendSignaturesInlineWithJob)
                {
                    CreatePictureEntity(item, item.DriverSignature, PictureSourceEnum.DriverSignature);
                }
                else
                {
                    item.DriverNoSignatureReasonId = null;
                    Broadcast(new SaveFileMessage(new DriverSignatureFile(item.GetType().Name, item.RouteJobId, -1, item.DriverSignature), (SYNOLIO.Mobile.Client.IO.File file) =>
                    {
                        item.DriverSignature = null;
                        Broadcast(new SaveEntityMessage<RouteJobEntity>(item, null, null));
                    }));
                }
            }

            // For a container return with exactly two work items, only the Return-type item is
            // kept. For example, two items with one Return gives a list of one. With one or three
            // items, or with no Return item, the list stays unchanged.
            if(item.JobType == JobType.ContainerReturn)
            {
                if(item.ContainerWorkItems?.Count == 2)
                {
                    var onlyTheEmptyWorkItem = item.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Return);
                    if (onlyTheEmptyWorkItem != null)
                    {
                        // Builds a new list instead of removing from the old one, and saves the
                        // job so the trimmed list persists before base completion.
                        item.ContainerWorkItems = new List<ContainerWorkEntity>();
                        item.ContainerWorkItems.Add(onlyTheEmptyWorkItem);

                        Broadcast(new SaveEntityMessage<RouteJobEntity>(item, null, null));
                    }
                }
            }

            // Runs after the signature and work-item changes, so base completion works on the
            // modified job.
            base.Complete(item);

            Broadcast(new NotificationMessage("## Complete [base.Complete]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));

            // Disposal sits inside the transfer callback. The image folder is deleted only after
            // the loaded files have been turned into post messages, because deleting first would
            // leave nothing to load.
            TransferPictures(item, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));
                DisposeResources(item);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Unlike Complete, does no signature or container handling. It only calls the base
        /// rejection, transfers the pictures and disposes.
        /// </summary>
        public override void Reject(RouteJobEntity item)
        {
            base.Reject(item);

            Broadcast(new NotificationMessage("## Reject [base.Reject]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));

            TransferPictures(item, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));
                DisposeResources(item);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + item.GetType().ToString() + " with Id " + item.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Deletes the job's image folder, keyed by entity type name and id, after the base
        /// disposal. If the Broadcast call throws DirectoryNotFoundException, it becomes a
        /// notification, so a missing folder does not abort disposal.
        /// </summary>
        public override void DisposeResources(RouteJobEntity entity)
        {
            base.DisposeResources(entity);

            var imagesFolder = new ImageFile(entity.GetType().Name, entity.GetId());

            try
            {
                Broadcast(new DeleteFileMessage(imagesFolder));
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                Broadcast(new NotificationMessage($"No images folder found. Nothing disposed of for {entity.GetType().Name} #{entity.GetId().ToString()}"));
            }
        }

        /// <summary>
        /// The filename is the site name plus the current tick count, for example "North" and
        /// 638000000000000000 give "North638000000000000000". The bytes move into the job's picture
        /// property and the raw array is nulled, so the signature is not also sent as raw bytes.
        /// </summary>
        private void CreatePictureEntity(RouteJobEntity job, byte[] pictureContent, PictureSourceEnum source)
        {
            PictureEntity newPicEntity = new PictureEntity()
            {
                Filename = $"{job.CustomerSiteName}{DateTime.Now.Ticks}",
                ImageContent = pictureContent,
                PictureType = PictureTypeEnum.Signature,
                OwnerTypeName = nameof(RouteJobEntity),
                OwnerId = job.RouteJobId
            };

            // For a source other than the two signature kinds, no source or description is set and
            // the job keeps its fields, but it is still saved.
            if (source == PictureSourceEnum.CustomerSignature)
            {
                newPicEntity.PictureSource = PictureSourceEnum.CustomerSignature;
                newPicEntity.Description = job.CustomerSignatureName;
                job.CustomerSignaturePicture = newPicEntity;
                job.CustomerSignature = null;
            }
            else if (source == PictureSourceEnum.DriverSignature)
            {
                newPicEntity.PictureSource = PictureSourceEnum.DriverSignature;
                newPicEntity.Description = job.DriverSignatureName;
                job.DriverSignaturePicture = newPicEntity;
                job.DriverSignature = null;
            }

            Broadcast(new SaveEntityMessage<RouteJobEntity>(job, null, null));
        }

        /// <summary>
        /// Loads every ImageFile under the job's type name and id. Each file is turned into a
        /// PictureEntity and posted. Files are classified in order as photo, customer signature,
        /// then driver signature. A file that matches none is posted without a type or source.
        /// </summary>
        private void TransferPictures(RouteJobEntity entity, Action callback)
        {
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()), (IList<ImageFile> images) =>
            {
                // A null or empty result skips posting, but container photos are still handled and
                // the callback still runs.
                if (images != null && images.Count > 0)
                {
                    foreach (ImageFile file in images)
                    {
                        var pictureEntity = new PictureEntity
                        {
                            Filename = FileManager.GetFileSystemName(file),
                            OwnerTypeName = file.OwnerTypeName,
                            OwnerId = file.OwnerId,
                            ImageContent = file.Content
                        };

                        if (PhotoFile.IsPhotoFile(file))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.Picture;
                            pictureEntity.PictureSource = PictureSourceEnum.MobileCamera;
                        }
                        else if (CustomerSignatureFile.IsCustomerSignatureFile(file))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.Signature;
                            pictureEntity.PictureSource = PictureSourceEnum.CustomerSignature;
                            pictureEntity.Description = entity.CustomerSignatureName;
                        }
                        else if (DriverSignatureFile.IsDriverSignatureFile(file))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.Signature;
                            pictureEntity.PictureSource = PictureSourceEnum.DriverSignature;
                            pictureEntity.Description = entity.DriverSignatureName;
                        }

                        Broadcast(new PostEntityMessage<PictureEntity>(pictureEntity, null));
                    }
                }

                //Transfer container work item photos
                if (entity.ContainerWorkItems != null)
                {
                    foreach(var containerWork in entity.ContainerWorkItems)
                    {
                        TransferContainerWorkItemPhotos(containerWork);
                    }
                }

                // Invoked once the post messages have been broadcast. Null-safe, so callers may
                // pass no callback.
                callback?.Invoke();
            }, true));
        }

        /// <summary>
        /// Looks up the files by ContainerWorkEntity type name and ContainerWorkId instead of the
        /// job id. Each is sent with PostCopyEntityMessage rather than PostEntityMessage.
        /// </summary>
        private void TransferContainerWorkItemPhotos(ContainerWorkEntity entity)
        {
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.ContainerWorkId), (IList<ImageFile> images) =>
            {
                if (images != null && images.Count > 0)
                {
                    foreach (ImageFile file in images)
                    {
                        var pictureEntity = new PictureEntity
                        {
                            Filename = FileManager.GetFileSystemName(file),
                            OwnerTypeName = file.OwnerTypeName,
                            OwnerId = file.OwnerId,
                            ImageContent = file.Content
                        };

                        // Only photos get a type and source here. Any other file is sent with
                        // those fields unset.
                        if (PhotoFile.IsPhotoFile(file))
                        {
                            pictureEntity.PictureType = PictureTypeEnum.Picture;
                            pictureEntity.PictureSource = PictureSourceEnum.MobileCamera;
                        }

                        Broadcast(new PostCopyEntityMessage<PictureEntity>(pictureEntity, null));
                    }
                }

            }, true));
        }
    }
}
