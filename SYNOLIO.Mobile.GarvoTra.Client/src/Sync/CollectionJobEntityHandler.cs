#region Using Directives

using System;
using System.IO;
using System.Linq;

using SYNOLIO.Security;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;

using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Broadcast.Notification;

using SYNOLIO.Mobile.GarvoTra.Entity;

using SYNOLIO.Mobile.Entity;

#endregion

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Handles collection job operations.
    /// </summary>
    public class CollectionJobEntityHandler : StatusAwareTwoWayWcfEntityHandler<CollectionJobEntity>
    {
        #region Constructor

        public CollectionJobEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the specified job as complete.
        /// </summary>
        /// <param name="entity"></param>
        public override void Complete(CollectionJobEntity entity)
        {
            //Override the providing of NULL for the signature not captured reason

            //If the customer signature is not NULL, then check whether we must send across the data in-line with the job web service method call, or to handle the signature separately
            if (entity.CustomerSignature != null && entity.CustomerSignature.Length > 0)
            {
                //Send pictures in-line
                if (entity.SendSignaturesInlineWithJob)
                {
                    // Inline mode moves the bytes into a picture entity carried on the job itself,
                    // so no separate signature file is written and the not-captured reason is left
                    // as it is.
                    CreatePictureEntity(entity, entity.CustomerSignature, PictureSourceEnum.CustomerSignature);
                }
                //Save the picture in isolation using the val binary blob save web service method call
                else
                {
                    //Override the providing of NULL for signature not taken functionality [otherwise it will never be sent if this reason is null on the server] - this is inline with the delivery job where a driver signature is always send across independently of pictures
                    entity.CustomerSignatureNotCapturedReasonId = null;

                    //Store the customer signature (retrieved from the base entity) as a separate file
                    Broadcast(
                        new SaveFileMessage(
                            new CustomerSignatureFile(
                                entity.GetType().Name,
                                entity.JobId,
                                -1,
                                entity.CustomerSignature),
                            (savedFile) =>
                            {
                                //Null the in-memory signature to maximise realeased memory
                                entity.CustomerSignature = null;

                                //If the current entity was sent inline, then we don't want to send again, otherwise its will result in a constant cycle of save commands
                                Broadcast(new SaveEntityMessage<CollectionJobEntity>(entity, null, null));
                            }));
                }
            }

            //If the driver signature is not NULL, then check whether we must send across the data in-line with the job web service method call, or to handle the signature separately
            if (entity.DriverSignature != null && entity.DriverSignature.Length > 0)
            {
                //Send pictures in-line
                if (entity.SendSignaturesInlineWithJob)
                {
                    // Same inline handling as the customer signature; the two signatures are
                    // handled independently, so one may go inline-checked and the other be empty.
                    CreatePictureEntity(entity, entity.DriverSignature, PictureSourceEnum.DriverSignature);
                }
                //Save the picture in isolation using the val binary blob save web service method call
                else
                {
                    //Override the providing of NULL for signature not taken functionality [otherwise it will never be sent if this reason is null on the server] - this is inline with the delivery job where a driver signature is always send across independently of pictures
                    entity.DriverSignatureNotCapturedReasonId = null;

                    //Store the driver signature (retrieved from the base entity) as a separate file
                    Broadcast(
                        new SaveFileMessage(
                            new DriverSignatureFile(
                                entity.GetType().Name,
                                entity.JobId,
                                -1,
                                entity.DriverSignature),
                            (savedFile) =>
                            {
                                //Null the in-memory signature to maximise realeased memory
                                entity.DriverSignature = null;

                                //If the current entity was sent inline, then we don't want to send again, otherwise its will result in a constant cycle of save commands
                                Broadcast(new SaveEntityMessage<CollectionJobEntity>(entity, null, null));
                            }));
                }
            }

            // A null, zero or negative weight keeps the no-weight reason, since only a positive
            // weight counts as a real reading.
            if (entity.DeviceWeight != null && entity.DeviceWeight > 0)
            {
                // The no-weight reason is cleared only when a positive weight exists, so the job
                // never carries both a weight and a reason for having none.
                entity.DeviceNoWeightReasonId = null; // Is nulled because there is a value for DeviceWeight causing an error 
                //                                     // if it is 0 or negative we will physically remove the device weight so we don't
                //                                     // really have a weight
                Broadcast(new SaveEntityMessage<CollectionJobEntity>(entity, null, null));
            }

            // The signature and weight adjustments above must happen before the base completion so
            // the job it sends already has the signatures moved into picture entities or separate
            // files and the cleared reason ids.
            base.Complete(entity);

            //Broadcast a notification message
            Broadcast(new NotificationMessage($"## Complete [base.Complete]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));

            //Example of Start and End Times - Kept here for diagnostic time related issues
            Broadcast(new NotificationMessage($"[Time Zone={TimeZone.CurrentTimeZone.StandardName}] [Start Time={(entity.TimeInCustomerSite.HasValue ? entity.TimeInCustomerSite.Value.ToString() : "NULL") }]  [Start Time Kind={(entity.TimeInCustomerSite.HasValue ? entity.TimeInCustomerSite.Value.Kind.ToString() : "NULL")}]  [End Time={(entity.TimeOutCustomerSite.HasValue ? entity.TimeOutCustomerSite.Value.ToString() : "NULL")}] [End Time Kind={(entity.TimeOutCustomerSite.HasValue ? entity.TimeOutCustomerSite.Value.Kind.ToString() : "NULL")}]"));

            //Save and transfer pictures, followed by resource disposal (which must take place after the images have been saved) [since the JobId may not be returned]
            TransferPictures(entity,
                () =>
                {
                    //Broadcast a notification message
                    Broadcast(new NotificationMessage($"## Complete [Transferred Pictures]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));

                    //For processes with a manifest should we transfer the labels and dispose of any orphaned labels before disposing of the resources
                    if (entity.IsManifestRequired)
                    {
                        //Transfer the manifest labels
                        TransferLabels(entity);

                        //Broadcast a notification message
                        Broadcast(new NotificationMessage($"## Complete [Transferred Labels]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));

                        //Let of the orphaned labels
                        DisposeOrphanedLabels(entity);
                    }

                    //Ultimately, clean up images after transferral
                    DisposeResources(entity);

                    //Broadcast a notification message
                    Broadcast(new NotificationMessage($"## Complete [Disposed Resources]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));
                });
        }

        /// <summary>
        /// Marks the specified job as rejected.
        /// </summary>
        /// <param name="entity"></param>
        public override void Reject(CollectionJobEntity entity)
        {
            // Unlike Complete, rejection sends no manifest labels; only the pictures are
            // transferred and the unscanned labels removed.
            base.Reject(entity);

            //Broadcast a notification message
            Broadcast(new NotificationMessage($"## Reject [base.Reject]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));

            //Transfer images (if any) to the server
            TransferPictures(entity,
                () =>
                {
                    //Broadcast a notification message
                    Broadcast(new NotificationMessage($"## Complete [Transferred Pictures]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));

                    //Let of the orphaned labels
                    if (entity.IsManifestRequired)
                    {
                        // Labels are only kept for jobs that need a manifest; other jobs have none
                        // to clean up.
                        DisposeOrphanedLabels(entity);
                    }

                    //Ultimately, clean up images after transferral
                    DisposeResources(entity);

                    //Broadcast a notification message
                    Broadcast(new NotificationMessage($"## Complete [Disposed Resources]: {entity.GetType().ToString()} with Id {entity.GetId().ToString()} at {DateTime.Now.ToString()}"));
                });
        }

        /// <summary>
        /// Clean and dispose of any resources assocaited with the static job
        /// </summary>
        /// <param name="entity"></param>
        public override void DisposeResources(CollectionJobEntity entity)
        {
            //Before calling the base image clean up, get the list of images assocaited with the entity, we can then dispose of the images for the current entity
            base.DisposeResources(entity);

            //Instantiate an images that is used for destroy the images folder completely
            ImageFile image = new ImageFile(entity.GetType().Name, entity.GetId());

            //Dispose of the image folder specific to the entity
            try { Broadcast(new DeleteFileMessage(image)); }
            catch (DirectoryNotFoundException) { Broadcast(new NotificationMessage($"No images folder found. Nothing disposed of for {entity.GetType().Name} #{entity.GetId().ToString()}")); }
        }

        #region Methods - Pictures

        /// <summary>
        /// Adds a signature in-line with the picture array
        /// </summary>
        /// <param name="job"></param>
        /// <param name="pictureContent"></param>
        private void CreatePictureEntity(CollectionJobEntity job, byte[] pictureContent, PictureSourceEnum source)
        {
            //Instantiate a picture which is added to the static job
            PictureEntity picture = new PictureEntity();
            // Site name followed by the current tick count, so two signatures taken on the same
            // site a moment apart still get distinct filenames.
            picture.Filename = $"{job.SiteName}{DateTime.Now.Ticks}";

            picture.ImageContent = pictureContent;
            picture.PictureType = PictureTypeEnum.Signature;

            //Set the owner
            picture.OwnerTypeName = "CollectionJobEntity";
            // The owner is the JobId, while the image folders use GetId(); these are different
            // members of the entity.
            picture.OwnerId = job.JobId;

            // Any source other than the two signature sources leaves the picture unattached to the
            // job, so it is saved but not sent.
            if (source == PictureSourceEnum.CustomerSignature)
            {
                picture.PictureSource = PictureSourceEnum.CustomerSignature;
                picture.Description = job.CustomerSignatureName;

                job.CustomerSignaturePicture = picture;
                // Clearing the raw bytes after moving them into the picture stops Complete from
                // finding the signature again and creating a second picture.
                job.CustomerSignature = null;
            }
            else if (source == PictureSourceEnum.DriverSignature)
            {
                picture.PictureSource = PictureSourceEnum.DriverSignature;
                picture.Description = job.DriverSignatureName;

                job.DriverSignaturePicture = picture;
                job.DriverSignature = null;
            }

            // The job is saved locally straight away so the attached picture and cleared bytes
            // survive a restart before the job is sent.
            Broadcast(new SaveEntityMessage<CollectionJobEntity>(job, null, null));
        }

        /// <summary>
        /// Transfers all the pictures assocaited with the current job [Driver Signature, Customer Signature, Photos]
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="callback"></param>
        private void TransferPictures(CollectionJobEntity entity, Action callback)
        {
            // The final true argument is passed through to LoadFileMessage; the callback below
            // runs once with the job's image files, and labels and local images are only touched
            // from inside it, so disposal cannot run before the pictures have been posted.
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()),
                (images) =>
                {
                    // A null result is treated as no images, and the callback still runs so labels
                    // and resources are handled even for jobs without pictures.
                    if (images != null)
                    {
                        //Iterate through the files and transfer them to the server
                        foreach (ImageFile image in images)
                        {
                            //Set the containing picture
                            PictureEntity picture = new PictureEntity();

                            // The filename comes from the file system name of the stored image
                            // rather than the job, so each file keeps its own name on the server.
                            picture.Filename = FileManager.GetFileSystemName(image);

                            picture.OwnerTypeName = image.OwnerTypeName;
                            picture.OwnerId = image.OwnerId;

                            picture.ImageContent = image.Content;

                            //Set the picture type and source, for signatures the description is also set
                            if (PhotoFile.IsPhotoFile(image))
                            {
                                picture.PictureType = PictureTypeEnum.Photo;
                                // Photos are tagged with the driver signature source, the same
                                // value used for driver signatures; only PictureType tells them
                                // apart.
                                picture.PictureSource = PictureSourceEnum.DriverSignature;
                            }
                            else if (CustomerSignatureFile.IsCustomerSignatureFile(image))
                            {
                                picture.PictureType = PictureTypeEnum.Signature;
                                picture.PictureSource = PictureSourceEnum.CustomerSignature;
                                picture.Description = entity.CustomerSignatureName;
                            }
                            else if (DriverSignatureFile.IsDriverSignatureFile(image))
                            {
                                picture.PictureType = PictureTypeEnum.Signature;
                                picture.PictureSource = PictureSourceEnum.DriverSignature;
                                picture.Description = entity.DriverSignatureName;
                            }

                            Broadcast(new PostEntityMessage<PictureEntity>(picture));
                        }
                    }

                    // The callback is optional; with null the pictures are posted and nothing
                    // further happens.
                    if (callback != null)
                        callback();
                }
            , true));
        }
        #endregion

        #region Methods - Labels

        /// <summary>
        /// Transfers the labels of current job when issuing a complete
        /// </summary>
        /// <param name="entity"></param>
        private void TransferLabels(CollectionJobEntity entity)
        {
            // The labels are read from local storage and filtered here, so a job with no matching
            // labels simply posts nothing.
            Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true,
                (labels) =>
                {
                    //Iterate through the labels that have been saved as children to issue a POST command, this wil take care of resending those that have not yet been
                    //Note: only include manifest labels that have been scanned, since a label is pre-populated with the customer site id, there in can be labels on a job with a customer that has not been scanned on the job
                    foreach (ManifestLabelEntity label in labels.Where(x => x.CustomerSiteId == entity.CustomerSiteId && x.JobId == entity.JobId && (x.ScannedDate.HasValue || x.EditedDate.HasValue)))
                        Broadcast(new PostEntityMessage<ManifestLabelEntity>(label));
                }));
        }

        /// <summary>
        /// Delete orphaned labels that have not been edited or scanned
        /// </summary>
        /// <param name="entity"></param>
        private void DisposeOrphanedLabels(CollectionJobEntity entity)
        {
            Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(
                true,
                (labels) =>
                {
                    // This is the exact complement of the filter in TransferLabels for the same
                    // site and job: a label with neither a scanned nor an edited date is deleted,
                    // any other is posted, so no label falls into both sets.
                    foreach (ManifestLabelEntity label in labels.Where(x => x.CustomerSiteId == entity.CustomerSiteId && x.JobId == entity.JobId && (!x.ScannedDate.HasValue && !x.EditedDate.HasValue)))
                        Broadcast(new DeleteEntityMessage<ManifestLabelEntity>(label));
                }));
        }

        #endregion

        #endregion
    }
}
