/*
 * Prepares a route visit for confirmation or rejection by loading its lift events and padding them
 * with zero-weight filler lifts up to the visit's planned quantity. The lifts are split into
 * matched, extra and filler groups by their position and filler flag. Validation checks which of
 * those groups need reject reasons, and the save methods persist lifts and the visit through
 * broadcast messages. Photo loading and deletion wrap callback-based broadcast messages in tasks.
 * Reject reasons come from a reason helper built in the constructor.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class RouteVisitConfirmationService : IRouteVisitConfirmationService
    {
        /// <summary>
        /// All lifts for this visit in query order, followed by the filler lifts appended by
        /// CreateMatchPlannedQuantityLifts; the grouping methods below all read from this list.
        /// </summary>
        private List<LiftEventEntity> routeVisitLiftEvents = new List<LiftEventEntity>();

        /// <summary>
        /// First associated container of the visit, or null; filler lifts copy their container ids
        /// from it.
        /// </summary>
        private RouteVisitAssociatedContainerTypeEntity container;

        private IReasonsProvider reasonsProvider;

        private readonly ReasonCategoryEnum reasonCategory;

        /// <summary>
        /// Planned quantity minus the lift count at construction, e.g. 5 planned and 3 loaded gives
        /// 2; negative when there are more lifts than planned.
        /// </summary>
        private int liftsToCreate;

        public RouteVisitConfirmationService(RouteVisitEntity routeVisit, ILocationManager locationManager, IController owner, ReasonCategoryEnum reasonCategory)
        {
            this.Owner = owner;
            this.reasonCategory = reasonCategory;
            this.RouteVisit = routeVisit;
            this.LocationManager = locationManager;

            // The filler lifts are counted from and appended to this list, so it has to be filled
            // before CreateMatchPlannedQuantityLifts runs below.
            ApplicationManager.Instance.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, p => this.routeVisitLiftEvents = (from l in p
                                                                                                                                    where l.RouteVisitId == routeVisit.RouteVisitId
                                                                                                                                    select l).ToList()));

            this.container = routeVisit.AssociatedContainers.FirstOrDefault();
            this.CreateMatchPlannedQuantityLifts();
            this.reasonsProvider = new ReasonHelper(new SYNOLIO.Mobile.Client.Broadcast.AsyncBroadcaster(
                ApplicationManager.Instance.BroadcastController));
        }

        public ILocationManager LocationManager { get; }
        public IController Owner { get; }

        public RouteVisitEntity RouteVisit { get; set; }

        public List<LiftEventEntity> GetExtraLifts()
        {
            // Real (non-filler) lifts past the first PlannedQuantity, e.g. planned 3 with 5 real
            // lifts returns the last 2.
            return routeVisitLiftEvents.Where(p => !p.IsMatchPlannedQuanityLift).Skip((int)RouteVisit.PlannedQuantity).ToList();
        }

        public List<LiftEventEntity> GetMatchedLifts()
        {
            // The first PlannedQuantity real lifts in list order; with fewer real lifts than
            // planned, all of them are returned.
            return routeVisitLiftEvents.Where(p => !p.IsMatchPlannedQuanityLift).Take((int)RouteVisit.PlannedQuantity).ToList();
        }

        public List<LiftEventEntity> GetAllLifts()
        {
            // Returns a copy, so callers can't add or remove lifts, though the entities themselves
            // are shared.
            return this.routeVisitLiftEvents.ToList();
        }

        public Task<List<ImageFile>> GetPhotos()
        {
            // The task finishes when the load callback supplies the images, sorted by Id, or
            // immediately with an empty list if the broadcast throws.
            var source = new TaskCompletionSource<List<ImageFile>>();
            try
            {

                var imageFileToLoad = new ImageFile(this.RouteVisit.GetType().Name, this.RouteVisit.RouteItemId);
                ApplicationManager.Instance.Broadcast(new LoadFileMessage<ImageFile>(imageFileToLoad, image =>
                {
                    source.SetResult(image.OrderBy(p => p.Id).ToList());
                }));
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(GetPhotos), null));
                if (!(ex is DirectoryNotFoundException)) // when the job id is not set we try to load the directory that ends witout the item id and we get an exception - ignore the error
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage(string.Format(Client.Resources.strings.FailedToRefreshPhotosForItem, this.RouteVisit.RouteItemId), ex, null));
                }

                source.SetResult(new List<ImageFile>());
            }

            return source.Task;
        }

        public async Task<bool> DeletePhoto(ImageFile photoFile)
        {
            // Completed only by the delete callback; the method returns false only when the
            // broadcast or the wait throws.
            var source = new TaskCompletionSource<bool>();
            try
            {
                ApplicationManager.Instance.Broadcast(new DeleteFileMessage(photoFile, () =>
                {
                    source.SetResult(true);
                }));

                await source.Task;
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(DeletePhoto), null));
                return false;
            }

            return true;
        }

        public Task<IReadOnlyCollection<ReasonEntity>> GetRejectReasons()
        {
            // Uses the category given to the constructor.
            return this.reasonsProvider.GetReasonsAsync(this.reasonCategory, 0);
        }

        public List<LiftEventEntity> GetUnmatchLifts()
        {
            // Despite the name, these are the filler lifts made by
            // CreateMatchPlannedQuantityLifts.
            return this.routeVisitLiftEvents.Where(p => p.IsMatchPlannedQuanityLift).ToList();
        }

        /// <summary>
        /// Throws on the first rule broken: every extra lift and every filler lift needs a reject
        /// reason, and at least one matched lift must stay unrejected.
        /// </summary>
        public void ConfirmValidation()
        {
            if (this.GetExtraLifts().Any(p => !p.RejectedReasonId.HasValue))
            {
                throw new ValidationException(Client.Resources.strings.ExtraLiftsError);
            }

            if (this.GetUnmatchLifts().Any(p => !p.RejectedReasonId.HasValue))
            {
                throw new ValidationException(Client.Resources.strings.UnmatchedLiftsError);
            }

            // All returns true on an empty sequence, so a visit with no matched lifts throws here.
            if (this.GetMatchedLifts().All(p => p.RejectedReasonId.HasValue))
            {
                throw new ValidationException(Client.Resources.strings.CannotMarkAllLiftAsRejected);
            }

            if (this.GetMatchedLifts().Count() == 0)
            {
                throw new ValidationException(Client.Resources.strings.CannotCompleteJobWithNoLifts);
            }
        }

        /// <summary>
        /// Only extra and filler lifts are saved here; matched lifts are not sent. Calling this and
        /// RejectRouteVisit on the same instance would add liftsToCreate twice.
        /// </summary>
        public void SaveChanges()
        {
            foreach (var l in this.GetExtraLifts())
            {
                ApplicationManager.Instance.Broadcast(new SaveEntityMessage<LiftEventEntity>(l, () =>
                { }));
            }

            foreach (LiftEventEntity l in this.GetUnmatchLifts())
            {
                ApplicationManager.Instance.Broadcast(new SaveEntityMessage<LiftEventEntity>(l, () =>
                {
                    // Set inside the save callback, so the visit saved below shows it only if a
                    // filler save completes first.
                    this.RouteVisit.HasLiftEventsMatched = true;
                }));
            }

            // Negative counts are clamped, e.g. 7 lifts against 5 planned adds 0 rather than -2.
            this.RouteVisit.NonBillableLiftEvents += this.liftsToCreate > 0 ? this.liftsToCreate : 0;
            ApplicationManager.Instance.Broadcast(new SaveEntityMessage<RouteVisitEntity>(this.RouteVisit));
        }

        /// <summary>
        /// Rejecting the whole visit requires a reason on every lift, filler lifts included.
        /// </summary>
        public void RejectValidation()
        {
            if (this.GetAllLifts().Any(p => !p.RejectedReasonId.HasValue))
            {
                throw new ValidationException(Client.Resources.strings.RejectLiftsError);
            }
        }

        public void RejectRouteVisit()
        {
            foreach (var l in this.GetAllLifts())
            {
                ApplicationManager.Instance.Broadcast(new SaveEntityMessage<LiftEventEntity>(l, () =>
                { }));
            }

            // The visit takes its rejection reason from the first lift; with no lifts the reason
            // stays empty.
            var firstLiftEvent = this.routeVisitLiftEvents.FirstOrDefault();
            this.RouteVisit.RejectReasonId = firstLiftEvent?.RejectedReasonId;
            this.RouteVisit.RejectReasonDescription = firstLiftEvent?.RejectedReasonDescription;
            this.RouteVisit.NonBillableLiftEvents += this.liftsToCreate > 0 ? this.liftsToCreate : 0;

            if (!this.RouteVisit.AssociatedContainers.Exists(c => c.MatchedLiftEventIds != null && c.MatchedLiftEventIds.Count > 0 && c.ContainerTypeId == this.RouteVisit.ContainerTypeId))
            {
                var container = this.RouteVisit.AssociatedContainers.Find(c => (c.MatchedLiftEventIds == null || c.MatchedLiftEventIds.Count <= 0) && c.ContainerTypeId == this.RouteVisit.ContainerTypeId);
                if (container != null)
                {
                    container.MatchedLiftEventIds ??= [];

                    container.MatchedLiftEventIds.Add(0);
                    container.HasAutoGeneratedLifts = true;
                }
            }

            ApplicationManager.Instance.Broadcast(new SaveEntityMessage<RouteVisitEntity>(this.RouteVisit));
        }

        /// <summary>
        /// Creates liftsToCreate filler lifts marked as exact, matched, collected and manual, with
        /// zero weight and quantity; nothing is created when the count is zero or negative.
        /// </summary>
        private void CreateMatchPlannedQuantityLifts()
        {
            this.liftsToCreate = (int)this.RouteVisit.PlannedQuantity - this.routeVisitLiftEvents.Count;
            // One base time for the batch, with each lift offset by its index in seconds, so two
            // fillers get now and now+1s.
            var lastColDate = DateTime.UtcNow;
            for (var liftCount = 0; liftCount < this.liftsToCreate; liftCount++)
            {
                var plannedLift = new LiftEventEntity()
                {
                    InstrumentTimeStamp = lastColDate.AddSeconds(liftCount),
                    CollectionTimeStamp = lastColDate.AddSeconds(liftCount),
                    GrossWeight = 0,
                    NetWeight = 0,
                    QuantityCollected = 0,
                    ActiveForSeconds = 0,
                    IsCollected = true,
                    IsManual = true,
                    IsManuallyliftedBeforeConfirmation = true,
                    ExportReference = Guid.NewGuid().ToString()
                };

                // Coordinates are set only with a valid fix; otherwise Lat and Long keep their
                // defaults.
                if (this.LocationManager.HasValidLocation())
                {
                    plannedLift.Lat = Convert.ToDecimal(this.LocationManager.GetCurrentLocation().Location.Latitude);
                    plannedLift.Long = Convert.ToDecimal(this.LocationManager.GetCurrentLocation().Location.Longitude);
                }

                plannedLift.RouteId = this.RouteVisit.RouteId;
                plannedLift.VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
                plannedLift.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
                plannedLift.RouteVisitId = this.RouteVisit.RouteVisitId;
                plannedLift.ContainerId = this.container?.ContainerId;
                // Falls back to the visit's container type when the visit has no associated
                // container.
                plannedLift.ContainerTypeId = this.container?.ContainerTypeId ?? this.RouteVisit.ContainerTypeId;
                plannedLift.SiteOrderItemId = this.container?.SiteOrderItemId;
                plannedLift.MatchType = SYNOLIO.Mobile.Entity.MatchTypeEnum.Exact;
                plannedLift.HasMatchBeenAttempted = true;
                plannedLift.IsMatched = true;
                plannedLift.IsCollected = true;
                plannedLift.IsMatchPlannedQuanityLift = true;
                this.routeVisitLiftEvents.Add(plannedLift);
            }
        }
    }
}
