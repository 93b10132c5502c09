/*
 * Synchronises route visits both ways. When a visit is completed or rejected, it turns the visit's
 * locally stored images into picture entities and then deletes the image files. Completion also
 * posts a captured signature as a signature picture and sends notifications around each step. Lift
 * events are children of route visits: SendChildEntitiesToOutbound posts the lifts matching each
 * visit and deletes each lift in its post callback, while SendChildEntityToOutboundError passes
 * the matching lifts to the lift event handler's outbound error queue. In helper login mode with
 * the photo-only helper setting, completion skips the signature handling and base completion, and
 * only removes the visit from the inbound queue before the picture transfer.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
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
using System.IO;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class RouteVisitEntityHandler : StatusAwareTwoWayWcfEntityHandler<RouteVisitEntity>, IChildOutboundEntityHnadler<RouteVisitEntity>
    {
        /// <summary>
        /// Within this class it is used only by SendChildEntityToOutboundError, to queue the lift
        /// events of a failed visit.
        /// </summary>
        private LiftEventEntityHandler LiftEventEntityHandler { get; set; }
        private GarvoTraConfigurationCollection garvoTraConfigurationCollection;
        private ISystemConfigurationProvider systemConfigurationProvider;
        /// <summary>
        /// garvoTraConfigurationCollection is read in the base call for the send-individually
        /// setting, so it must not be null. Inbound pulls go through a dedicated
        /// RouteVisitInboundEntityHandler.
        /// </summary>
        public RouteVisitEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager,
            string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter, string username, LiftEventEntityHandler liftEventHandler, GarvoTraConfigurationCollection garvoTraConfigurationCollection, ISystemConfigurationProvider systemConfigurationProvider)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, garvoTraConfigurationCollection.SendOutboundItemsIndividually, stringEncrypter,
            new RouteVisitInboundEntityHandler<RouteVisitEntity>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter))
        {
            InboundRequestParameters = null;
            // Passes this handler, which implements IChildOutboundEntityHnadler, to the base as
            // the child outbound handler.
            InitiateChildOutboundHandler(this);
            LiftEventEntityHandler = liftEventHandler;
            this.garvoTraConfigurationCollection = garvoTraConfigurationCollection;
            this.systemConfigurationProvider = systemConfigurationProvider;
        }

        /// <summary>
        /// Order matters. The signature picture is posted and Signature is cleared before
        /// base.Complete. Picture transfer starts only after that, and disposal waits for the
        /// transfer callback, so image files are not deleted before they are loaded.
        /// </summary>
        public override void Complete(RouteVisitEntity entity)
        {
            if (garvoTraConfigurationCollection.IsHelperLoginMode)
            {
                // Waits synchronously on the configuration task. If helpers may only take photos,
                // the visit is removed from the inbound queue instead of being completed through
                // the base, and control jumps past the signature handling to the picture transfer.
                if (systemConfigurationProvider.GetConfigurationAsync().GetAwaiter().GetResult().HelperAppPhotoOnly)
                {
                    Broadcast(new NotificationMessage(string.Format(SYNOLIO.Mobile.Client.Resources.strings.CompletingItemOfTypeWithId, entity.GetType().Name, entity.GetId().ToString()), null));
                    RemoveFromInboundQueue(entity);
                    goto RemoveRecord;
                }

            }
            Broadcast(new NotificationMessage("#DriverActivity Complete RouteVisit trigerred: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString(),
           new Dictionary<string, string> { {"IsSignatureRequired", entity.IsSignatureRequired.ToString() }, { "HasSignautre", entity.IsSignatureCaptured.ToString() }, { "EntityId", entity.GetId().ToString() }, { "EntityType", typeof(RouteVisitEntity).Name } , { "StackTrace", System.Environment.StackTrace } }));
            // A non-empty signature becomes a PictureEntity owned by this visit's RouteVisitId.
            // Setting Signature to null afterwards means the entity passed to base.Complete no
            // longer carries the bytes.
            if (entity.Signature != null && entity.Signature.Length > 0)
            {
                var picture = new PictureEntity()
                {
                    Filename = "CustomerSignature.png",
                    OwnerTypeName = entity.GetType().Name,
                    OwnerId = entity.RouteVisitId,
                    ImageContent = entity.Signature,
                    PictureType = PictureTypeEnum.Signature,
                    PictureSource = PictureSourceEnum.Manual
                };
                Broadcast(new PostEntityMessage<PictureEntity>(picture));
                entity.Signature = null;
            }
            else if (entity.IsSignatureRequired)
            {
                Broadcast(new NotificationMessage("#DriverActivity missing signautre " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString(),
           new Dictionary<string, string> { {"IsSignatureRequired", entity.IsSignatureRequired.ToString() }, { "HasSignautre", entity.IsSignatureCaptured.ToString() }, { "EntityId", entity.GetId().ToString() }, { "EntityType", typeof(RouteVisitEntity).Name } , { "StackTrace", System.Environment.StackTrace } }));
            }
            base.Complete(entity);

            // Both the normal completion path and the helper photo-only path reach this label.
            RemoveRecord:
            Broadcast(new NotificationMessage("## Complete [base.Complete]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            TransferPictures(entity, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Rejection runs the same picture transfer and deferred disposal as completion, after
        /// base.Reject.
        /// </summary>
        public override void Reject(RouteVisitEntity entity)
        {
            base.Reject(entity);
            Broadcast(new NotificationMessage("## Reject [base.Reject]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            TransferPictures(entity, () =>
            {
                Broadcast(new NotificationMessage("## Complete [Transferred Pictures]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
                DisposeResources(entity);
                Broadcast(new NotificationMessage("## Complete [Disposed Resources]: " + entity.GetType().ToString() + " with Id " + entity.GetId().ToString() + " at " + DateTime.Now.ToString()));
            });
        }

        /// <summary>
        /// Runs the base disposal first, then asks for the visit's image files, keyed by entity
        /// type name and id, to be deleted. A DirectoryNotFoundException raised by that broadcast
        /// becomes a notification instead of an exception.
        /// </summary>
        public override void DisposeResources(RouteVisitEntity entity)
        {
            base.DisposeResources(entity);
            var imageFile = new ImageFile(entity.GetType().Name, entity.GetId());
            try
            {
                Broadcast(new DeleteFileMessage(imageFile));
            }
            catch (DirectoryNotFoundException)
            {
                Broadcast(new NotificationMessage($"No images folder found. Nothing disposed of for {entity.GetType().Name} #{entity.GetId().ToString()}"));
            }
        }

        /// <summary>
        /// Loads the image files stored for the visit and posts each one as a PictureEntity, then
        /// invokes callback. The callback also runs when images is null, so disposal still follows
        /// a visit with no images.
        /// </summary>
        private void TransferPictures(RouteVisitEntity entity, Action callback)
        {
            Broadcast(new LoadFileMessage<ImageFile>(new ImageFile(entity.GetType().Name, entity.GetId()), (images) =>
            {
                if (images != null)
                {
                    foreach (var image in images)
                    {
                        var dbPicture = new PictureEntity();
                        dbPicture.Filename = FileManager.GetFileSystemName(image);
                        dbPicture.OwnerTypeName = image.OwnerTypeName;
                        dbPicture.OwnerId = image.OwnerId;
                        dbPicture.ImageContent = image.Content;
                        // Photos are marked as camera photos and customer signature files as
                        // manual signatures. Any other file keeps the PictureEntity defaults for
                        // type and source.
                        if (PhotoFile.IsPhotoFile(image))
                        {
                            dbPicture.PictureType = PictureTypeEnum.Photo;
                            dbPicture.PictureSource = PictureSourceEnum.Camera;
                        }
                        else if (CustomerSignatureFile.IsCustomerSignatureFile(image))
                        {
                            dbPicture.PictureType = PictureTypeEnum.Signature;
                            dbPicture.PictureSource = PictureSourceEnum.Manual;
                        }
                        Broadcast(new PostEntityMessage<PictureEntity>(dbPicture));
                    }
                }
                callback?.Invoke();
            }, true));

        }

        /// <summary>
        /// Loads all lift events once. For each non-null visit with ActualQuantity or
        /// NonBillableLiftEvents above zero, it posts the lifts whose RouteVisitId matches. For
        /// example, a visit with ActualQuantity 0 and NonBillableLiftEvents 2 still sends its
        /// lifts, while one with both at 0 sends none.
        /// </summary>
        public void SendChildEntitiesToOutbound(IList<RouteVisitEntity> entities)
        {
            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(lifts =>
            {
                // If no lift events are stored, nothing is sent for any visit.
                if (lifts.Any())
                {
                    entities.ForEach(entity =>
                    {
                        if (entity != null)
                        {
                            if (entity.ActualQuantity > 0 || entity.NonBillableLiftEvents > 0)
                            {
                                var filteredLifts = lifts?.Where(lift => lift.RouteVisitId == entity.RouteVisitId).ToList();
                                if (filteredLifts != null && filteredLifts.Any())
                                {
                                    filteredLifts.ForEach(filteredLift =>
                                    {
                                        // The lift is deleted locally only inside the post's
                                        // callback, so it stays stored until that callback runs.
                                        Broadcast(new PostEntityMessage<LiftEventEntity>(filteredLift, () =>
                                        {
                                            Broadcast(new DeleteEntityMessage<LiftEventEntity>(filteredLift, null,false));
                                        }
                                        ));
                                    });
                                }
                            }
                        }
                    });


                }
            }));
        }


        /// <summary>
        /// Works like SendChildEntitiesToOutbound, but for a single visit and without posting: each
        /// lift matching the visit is moved to the lift handler's outbound error queue.
        /// </summary>
        public void SendChildEntityToOutboundError(RouteVisitEntity entity)
        {
            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(lifts =>
            {
                if (entity != null)
                {
                    if (entity.ActualQuantity > 0 || entity.NonBillableLiftEvents > 0)
                    {
                        lifts = lifts?.Where(lift => lift.RouteVisitId == entity.RouteVisitId).ToList();
                        if (lifts.Any())
                        {
                            lifts.ForEach(lift =>
                            {
                                LiftEventEntityHandler.AddInboundToOutboundErrorQueue(lift);
                            });
                        }
                    }
                }


            }));
        }
    }
}
