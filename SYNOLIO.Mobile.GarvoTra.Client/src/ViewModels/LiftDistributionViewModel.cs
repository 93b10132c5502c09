/*
 * A view model turns a set of lift events and their measured weight into manual lift events spread
 * over the containers of route visits. The constructor groups the visits by container type into
 * rows and sums the net weight of the given lift events into TotalWeight. SaveChanges runs on a
 * background task. It picks containers from each row's count, splits TotalWeight over one lift per
 * pick either by container size or evenly, and saves a new matched lift event for each lift. It
 * then marks every visit as matched, deletes the original lift events and shifts the hardware
 * statistics by their count.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.ViewModels
{
    public class LiftDistributionViewModel
    {

        /// <summary>
        /// This class never raises the event on its own. RaiseContainerQuantityChanged has to be
        /// called after a row's ContainerCount changes.
        /// </summary>
        public event EventHandler OnContainerQuantityChanged;

        private readonly RouteEntity routeEntity;
        private readonly BaseVehicleEntity vehicleEntity;
        private readonly IMobileEntityManager entityManager;
        private readonly ILocationManager locationManager;
        private readonly IDialogService dialogService;
        private readonly IHardwareStatisticPersister hardwareStatisticPersister;

        public List<LiftDistributionItem> LiftDistributionItems { get; }
        public List<RouteVisitEntity> RouteVisits { get; }
        public List<LiftEventEntity> LiftEventEntities { get; }

        public double TotalWeight { get; }
        /// <summary>
        /// This is recomputed on every read and is true once any row has a positive count.
        /// </summary>
        public bool CanSave => LiftDistributionItems.Any(p => p.ContainerCount > 0);

        public LiftDistributionViewModel(
            List<RouteVisitEntity> routeVisits,
            List<LiftEventEntity> liftEventEntities,
            RouteEntity routeEntity,
            IApplicationManager applicationManager,
            ILocationManager locationManager,
            IBroadcaster broadcaster,
            IDialogService dialogService)
        {
            this.RouteVisits = routeVisits;
            this.LiftEventEntities = liftEventEntities;

            this.routeEntity = routeEntity;
            this.vehicleEntity = applicationManager.LoggedInVehicle;
            this.entityManager = applicationManager.EntityManager;
            this.locationManager = locationManager;
            this.dialogService = dialogService;

            // Statistics are loaded and saved under this route's id.
            hardwareStatisticPersister = new JsonHardwareStatisticPersister(broadcaster,
                                                                            HardwareEventProcessingScheme.Route,
                                                                            routeEntity.RouteId);


            // There is one row per distinct ContainerTypeId. GroupBy keeps the order in which each
            // key first appears.
            LiftDistributionItems = routeVisits.GroupBy(p => p.ContainerTypeId)
                                               .Select(p => p.ToLiftDistributionItem())
                                               .ToList();
            // The decimal net weights are summed and then converted to double. This total is what
            // GetContainerDistribution splits.
            TotalWeight = Convert.ToDouble(liftEventEntities.Sum(p => p.NetWeight));
        }

        public void RaiseContainerQuantityChanged()
        {
            OnContainerQuantityChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task SaveChanges()
        {
            return Task.Run(async () =>
            {
                var selectedContainers = GetSelectedContainers();
                // The warning only informs the user. Saving goes on, and GetContainerDistribution
                // then splits the weight evenly.
                if (selectedContainers.Any(p => p.Item3.Size.IsZero()))
                {
                    await dialogService.ShowMessage(strings.Warning, strings.ContainerZeroSize);
                }
                foreach(var container in GetContainerDistribution(selectedContainers))
                {
                    LiftEventEntity liftEventEntity = CreateLiftEvent(container);
                    entityManager.Save(liftEventEntity);

                    // The visit's count goes up once per lift event, so a container picked twice
                    // adds 2.
                    container.Item1.HasLiftEventsMatched = true;
                    container.Item1.IsModifiedByDriver = true;
                    container.Item1.MatchedLiftEvents++;

                    container.Item2.MatchedLiftEventIds.Add(liftEventEntity.LiftEventId);
                }

                // Every visit passed in is marked matched and saved, including visits that
                // received no lift.
                foreach (RouteVisitEntity routeVisitEntity in RouteVisits)
                {
                    routeVisitEntity.HasLiftEventsMatched = true;
                    routeVisitEntity.IsModifiedByDriver = true;

                    entityManager.Save(routeVisitEntity);
                }

                // Statistics shift by the number of original lift events, not by the number of new
                // events. With 3 originals, unmatched drops by 3 and matched and sent each rise by
                // 3.
                var statistics = hardwareStatisticPersister.LoadStatistics();

                entityManager.Delete(LiftEventEntities, false);

                statistics.UnMatchedLiftEvents -= LiftEventEntities.Count;
                statistics.MatchedLiftEvents += LiftEventEntities.Count;
                statistics.SentLiftEvents += LiftEventEntities.Count;

                hardwareStatisticPersister.SaveStatistics(statistics);
            });
        }

        /// <summary>
        /// For each row with a positive count, the picks are spread round-robin over the row's
        /// visits. With a count of 5 and 2 visits, the indices are 0,1,0,1,0, so the first visit
        /// gets 3 picks.
        /// </summary>
        private IList<(RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity containers, ContainerTypeEntity containerTypeEntity)> GetSelectedContainers()
        {
            var selectedContainers = new List<(RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity, ContainerTypeEntity)>();
            foreach (var item in LiftDistributionItems.Where(p => p.ContainerCount > 0))
            {
                ContainerTypeEntity containerTypeEntity = entityManager.GetById<ContainerTypeEntity>(item.ContainerTypeId, false);

                for (int i = 0; i < item.ContainerCount; i++)
                {
                    int routeVisitIndex = i % item.RouteVisits.Count;

                    // A container of this type that has not yet been counted is preferred, so
                    // picks spread over separate containers before they stack on one. First throws
                    // if the visit has no container of this type.
                    RouteVisitAssociatedContainerTypeEntity containers = item.RouteVisits[routeVisitIndex].AssociatedContainers.FirstOrDefault(p => p.ContainerTypeId == item.ContainerTypeId && p.ActualQuantity == 0) ??
                                                                         item.RouteVisits[routeVisitIndex].AssociatedContainers.First(p => p.ContainerTypeId == item.ContainerTypeId);

                    // The count is kept on the container entity itself. GetContainerDistribution
                    // creates one lift for each unit of ActualQuantity.
                    containers.ActualQuantity++;

                    // Duplicates by visit id and container id are dropped. Repeat picks of a
                    // container are carried by its ActualQuantity, not by extra tuples.
                    if (!selectedContainers.Any(p => p.Item1.RouteVisitId == item.RouteVisits[routeVisitIndex].RouteVisitId && p.Item2.ContainerId == containers.ContainerId))
                    {
                        selectedContainers.Add((item.RouteVisits[routeVisitIndex], containers, containerTypeEntity));
                    }
                }
            }

            return selectedContainers;
        }

        private List<(RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity, double)> GetContainerDistribution(IList<(RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity containers, ContainerTypeEntity containerTypeEntity)> containers)
        {
            // If any container type has zero size, the weight is split evenly across all lifts.
            // For example, 4 lifts and 100 total give 25 each.
            if (containers.Any(p => p.containerTypeEntity.Size.IsZero()))
            {
                List<(RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity, ContainerTypeEntity)> totalContainers = 
                    containers.SelectMany(p => Enumerable.Range(0, p.Item2.ActualQuantity)
                                                         .Select(t => p))
                              .ToList();

                return totalContainers.Select(p => (p.Item1, p.Item2,  TotalWeight / totalContainers.Count)).ToList();
            }

            // Otherwise each lift gets a share in proportion to its container size. With sizes 240
            // and 1100, one lift each and 100 total, the sum of sizes is 1340 and the lifts get
            // about 17.91 and 82.09. The shares always add up to TotalWeight.
            double totalContainerSize = containers.Sum(p => p.containerTypeEntity.Size * p.Item2.ActualQuantity);

            return containers.SelectMany(p => Enumerable.Range(0, p.Item2.ActualQuantity)
                                                        .Select(t => p))
                             .Select(p => (p.Item1, p.Item2, (p.containerTypeEntity.Size / totalContainerSize) * TotalWeight))
                             .ToList();
        }

        /// <summary>
        /// Builds a manual lift event that is already matched. Gross and net weight are both the
        /// distributed share, the timestamps are the current UTC time, and the export reference is
        /// a new GUID.
        /// </summary>
        private LiftEventEntity CreateLiftEvent((RouteVisitEntity RouteVisitEntity, RouteVisitAssociatedContainerTypeEntity Containers, double LiftWeight) routeVisitContainer)
        {
            LiftEventEntity liftEventEntity = new LiftEventEntity
            {
                InstrumentTimeStamp = DateTime.UtcNow,
                CollectionTimeStamp = DateTime.UtcNow,
                GrossWeight = Convert.ToDecimal(routeVisitContainer.LiftWeight),
                NetWeight = Convert.ToDecimal(routeVisitContainer.LiftWeight),
                QuantityCollected = 1,
                ActiveForSeconds = 0,
                IsCollected = true,
                IsManual = true,
                IsMatched = true,
                HasMatchBeenAttempted = true,
                IsManuallyliftedBeforeConfirmation = true,
                ExportReference = Guid.NewGuid().ToString(),
                RouteId = routeEntity.RouteId,
                VehicleCode = vehicleEntity.VehicleCode,
                VehicleId = vehicleEntity.VehicleId,
                RouteVisitId = routeVisitContainer.RouteVisitEntity.RouteVisitId,

                ContainerId = routeVisitContainer.Containers.ContainerId,
                ContainerTypeId = routeVisitContainer.Containers.ContainerTypeId,
                SiteOrderItemId = routeVisitContainer.Containers.SiteOrderItemId,
                MatchType = MatchTypeEnum.Matched,
            };

            // Latitude and longitude are filled in only when the location manager reports a valid
            // location. Otherwise they keep their default values.
            if (locationManager.HasValidLocation())
            {
                liftEventEntity.Lat = Convert.ToDecimal(locationManager.GetCurrentLocation().Location.Latitude);
                liftEventEntity.Long = Convert.ToDecimal(locationManager.GetCurrentLocation().Location.Longitude);
            }
           
            return liftEventEntity;
        }

    }
}
