/*
 * Drives a route-job screen that splits a job's container work items into service groups and
 * disposal groups, remembers the item the user picked in each list, and opens sub-controllers to
 * view, navigate to, complete, reject or dispose of those items. On first activation it fills item
 * descriptions from lookup lists, gives each item a group name (its action description or a
 * work-type label, with a delivery and a removal that share a reference number paired as an
 * exchange), sorts by position, and then builds both group lists. View events wired in AttachView
 * set the two selection fields. Handlers change the RouteJob entity, broadcast a save message and
 * push the job back to the view once the save completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    /// <summary>
    /// Specialises the route-job controller for the nested view, where service and disposal work
    /// are shown as grouped, expandable lists of container work items.
    /// </summary>
    public class RouteJobNestedController : RouteJobController<IRouteJobNestedView>
    {
        #region --Members--
        
        /// <summary>
        /// Item last chosen in the service list; the complete, reject, open and navigate handlers
        /// all act on it.
        /// </summary>
        private ContainerWorkEntity selectedServiceItem;
        /// <summary>
        /// Item last chosen in the disposal list; OnOpenDisposalItem and OnStartDisposal read it.
        /// </summary>
        private ContainerWorkEntity selectedDisposalItem;
        
        #endregion
        
        #region --Constructors--
        
        /// <summary>
        /// Passes every dependency straight to the base controller and adds no setup of its own.
        /// </summary>
        public RouteJobNestedController(IBroadcastController broadcastController, IApplicationManager applicationManager, IMobileConfiguration mobileConfiguration, IBluetoothConfiguration bluetoothConfiguration, ITagReadHelper tagReadHelper, IAsyncBroadcaster asyncBroadcaster, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster, ISettingsService settingsService) : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {
            
        }
        #endregion
        
        #region --MvvmCross Overrides--
        /// <summary>
        /// After the base call, subscribes each view event to the matching private handler, so user
        /// actions on the view reach this controller.
        /// </summary>
        public override void AttachView(IRouteJobNestedView viewType)
        {
            base.AttachView(viewType);
            
            // Add observers
            View.UpdateDisposalWorkGroups += UpdateDisposalWorkGroups;
            View.DisposalItemSelected += OnDisposalItemSelected;
            View.OpenDisposalItem += OnOpenDisposalItem;
            View.ServiceItemSelected += OnServiceItemSelected;
            View.CompleteServiceItem += OnCompleteServiceItem;
            View.RejectServiceItem += OnRejectServiceItem;
            View.OpenServiceItem += OnOpenServiceItem;
            View.NavigateToServiceItem += OnNavigateToServiceItem;
        }

        /// <summary>
        /// Order matters here: descriptions come first because UpdateActionItems copies
        /// ActionDescription into GroupName, and both group builders need GroupName to be set
        /// before they run.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            
            // Set/initialise data
            UpdateDescriptions();
            // Assigns group names and exchange flags, then sorts the items by Position.
            UpdateContainerWorkItems();
            // Builds one service group per group name and sends the job to the view.
            UpdateServiceWorkGroups();
            // Builds the disposal groups from completed items only.
            UpdateDisposalWorkGroups();
        }

        /// <summary>
        /// Re-applies both remembered selections on every activation, so the view shows them again
        /// after a sub-screen opened from here returns.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            
            // Set/initialise data
            View.SetSelectedServiceItem(selectedServiceItem);
            View.SetSelectedDisposalItem(selectedDisposalItem);
        }

        #endregion
        
        #region --Observable Properties--

        /// <summary>
        /// Stores the disposal selection and echoes it back to the view.
        /// </summary>
        private void OnDisposalItemSelected(ContainerWorkEntity selectedItem)
        {
            selectedDisposalItem = selectedItem;
            View.SetSelectedDisposalItem(selectedDisposalItem);
        }

        /// <summary>
        /// Opens the details screen for the chosen disposal item, through the same path as a
        /// service item.
        /// </summary>
        private void OnOpenDisposalItem()
        {
            var args = new Dictionary<string, object>()
            {
                { "RouteJob", RouteJob },
                { "Item", selectedDisposalItem },
            };
            OpenContainerWorkItem(args);
        }

        /// <summary>
        /// Chooses the units offered for disposal: the job's own list if it has entries, else the
        /// route's list if it has entries, else an empty list. The null-conditional Count yields
        /// null for a missing list, and null &gt; 0 is false, so a null list falls through like an
        /// empty one. For example, a job with no units and a route with two units passes the
        /// route's two.
        /// </summary>
        protected override void OnStartDisposal()
        {
            var disposalUoms = new List<UnitOfMeasurement>();
            
            if (RouteJob.DisposalUOMs?.Count > 0)
            {
                disposalUoms = RouteJob.DisposalUOMs;
            }
            else if (Route.DisposalUOMs?.Count > 0)
            {
                disposalUoms = Route.DisposalUOMs;
            }
            
            // Start disposal for the selected disposal item 
            var args = new Dictionary<string, object>()
            {
                { "OwnerType", EntityOwnerType.Asset },
                { "OwnerId", Route.RouteId },
                { "LinkedItemId", selectedDisposalItem.ContainerWorkId },
                { "LinkedItemType", LinkedItemType.ContainerWorkItem },
                { "LinkedTicketNumber", selectedDisposalItem.ReferenceNumber },
                { "MobileEntity", RouteJob },
                { "DisposalUOMs", disposalUoms },
            };
            // The disposal-trip screen returns its result through this callback. Only a
            // DisposalTripEntity result is recorded; a null result or one of another type leaves
            // the job unchanged.
            Broadcast(new ShowControllerMessage<DisposalTripController>(this, args, false, (_, e) =>
            {
                if (e.ControllerResult != null && e.ControllerResult is DisposalTripEntity)
                {
                    var disposal = (DisposalTripEntity)e.ControllerResult;
                    // Summarises the trip for display: the ticket, the end time as a local short
                    // time, and the material description found by MaterialId.
                    var disposalInfo = new Disposal
                    {
                        Ticket = disposal.TicketNumber,
                        Time = disposal.EndTimestamp.Value.ToLocalTime().ToShortTimeString(),
                        Material = Materials.First(x => x.MaterialId == disposal.MaterialId).Description,
                    };
            
                    // Weight and volume text is added only when that unit is set. The text is the
                    // value, a space and the code of the matching unit, so a net weight of 1250
                    // with a unit whose code is KG gives "1250 KG".
                    if (disposal.WeightUnitOfMeasure != null) disposalInfo.Weight = disposal.NetWeight + " " + uoms.First(x => x.UnitOfMeasure == disposal.WeightUnitOfMeasureType).Code;
                    if (disposal.VolumeUnitOfMeasure != null) disposalInfo.Volume = disposal.Volume + " " + uoms.First(x => x.UnitOfMeasure == disposal.VolumeUnitOfMeasureType).Code;
                                
                    // Appends the summary to the selected item, then saves the whole route job.
                    // The view refreshes only in the save callback.
                    selectedDisposalItem.Disposals.Add(disposalInfo);
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
                    {
                        View.SetRouteJob(RouteJob);
                    }));
                }
            }));
        }

        /// <summary>
        /// Stores the service selection and echoes it back to the view.
        /// </summary>
        private void OnServiceItemSelected(ContainerWorkEntity selectedItem)
        {
            selectedServiceItem = selectedItem;
            View.SetSelectedServiceItem(selectedServiceItem);
        }

        /// <summary>
        /// Marks the selected item complete and saves; the view is refreshed with the job after the
        /// save.
        /// </summary>
        private void OnCompleteServiceItem()
        {
            CompleteSelectedServiceItem();
            Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
            {
                View.SetRouteJob(RouteJob);
            }));
        }

        /// <summary>
        /// Opens a reason selector scoped to container-work reasons for the selected item and the
        /// current route.
        /// </summary>
        private void OnRejectServiceItem()
        {
            // Select a reject reason for the selected item
            var args = new Dictionary<string, object>()
            {
                {"ReasonCategory", ReasonCategoryEnum.ContainerWorkItem},
                {"ContainerItem", selectedServiceItem},
                { "RouteId", Route.RouteId },
            };
            Broadcast(new ShowControllerMessage<ContainerWorkItemReasonSelectorController>(this, args, false, (_, e) =>
            {
                // The selector's result is read as a ReasonEntity.
                var reason = (ReasonEntity)e.ControllerResult;
                // Only a non-null reason with an id of zero or more rejects the item. The item is
                // first completed (flag, timestamp, location) and then given the reason. It
                // therefore counts as complete, but UpdateDisposalWorkGroups excludes it because
                // RejectReasonId is set.
                if (reason != null && reason.ReasonId >= 0)
                {
                    CompleteSelectedServiceItem();
                    selectedServiceItem.RejectReasonId = reason.ReasonId;
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
                    {
                        View.SetRouteJob(RouteJob);
                    }));
                }
            }));
        }
        
        /// <summary>
        /// Opens the map only for an item with valid coordinates; otherwise the user gets a short
        /// warning toast and nothing else happens.
        /// </summary>
        private void OnNavigateToServiceItem()
        {
            if (selectedServiceItem.HasValidCoordinates)
            {
                // Navigate to the map
                var args = new Dictionary<string, object>()
                {
                    { "RouteJob", RouteJob },
                    { "Item", selectedServiceItem },
                };
                Broadcast(new ShowControllerMessage<ContainerWorkItemNavigationController>(this, args));
            }
            else
            {
                Toaster.ShowToast(Resources.strings.InvalidGPSCoordinates, IToastDuration.Short, IToastType.Warning);
            }
        }
        
        /// <summary>
        /// Opens the details screen for the chosen service item.
        /// </summary>
        private void OnOpenServiceItem()
        {
            OpenContainerWorkItem(new Dictionary<string, object>()
            {
                { "RouteJob", RouteJob },
                { "Item", selectedServiceItem },
            });
        }

        // Open the container work details for the specified item
        // args = { RouteJob, Item }
        private void OpenContainerWorkItem(Dictionary<string, object> args)
        {
            // The close callback ignores its arguments and always saves the route job and
            // refreshes the view, whatever was changed in the details screen.
            Broadcast(new ShowControllerMessage<ContainerWorkItemController>(this, args, false, default, (_, _) =>
            {
                Broadcast(new SaveEntityMessage<RouteJobEntity>(RouteJob, () =>
                {
                    View.SetRouteJob(RouteJob);
                }));
            }));
        }
        
        #endregion

        #region --Methods--
        /// <summary>
        /// Does nothing when there are no items. Action items are named first, because
        /// UpdateNonActionItems only handles items whose GroupName is still blank. For example, an
        /// item whose ActionId had no matching action keeps a null ActionDescription, so it gets a
        /// null GroupName and is then labelled by work type. Sorting builds a new list ordered by
        /// Position and replaces the old one.
        /// </summary>
        private void UpdateContainerWorkItems()
        {
            if (RouteJob.ContainerWorkItems.Count > 0)
            {
                UpdateActionItems();
                UpdateNonActionItems();

                // Set the collection order
                RouteJob.ContainerWorkItems = RouteJob.ContainerWorkItems.OrderBy(x => x.Position).ToList();
            }
        }

        /// <summary>
        /// Builds one group per distinct GroupName, taken in item order. A group is matched by
        /// name: an existing group has its Items list replaced, and a missing group is added
        /// already expanded. The job is then sent to the view.
        /// </summary>
        private void UpdateServiceWorkGroups()
        {
            foreach (var groupName in RouteJob.ContainerWorkItems.Select(x => x.GroupName).Distinct())
            {
                var group = RouteJob.ServiceWorkGroups.FirstOrDefault(x => x.Name == groupName);
                if (group != null)
                {
                    group.Items = RouteJob.ContainerWorkItems.Where(x => x.GroupName == groupName).ToList();
                }
                else
                {
                    var newGroup = new ContainerWorkGroup
                    {
                        Name = groupName,
                        Items = RouteJob.ContainerWorkItems.Where(x => x.GroupName == groupName).ToList(),
                        IsExpanded = true
                    };
                    RouteJob.ServiceWorkGroups.Add(newGroup);   
                }
            }
            
            View.SetRouteJob(RouteJob);
        }

        /// <summary>
        /// Only completed, unrejected items qualify, and only when their work type is not Exchange
        /// and disposal is Required or Mandatory. The test uses WorkType, not IsExchange, so paired
        /// deliveries and removals can still qualify. Groups are matched by name as for service
        /// groups. This method does not call View.SetRouteJob itself; the view's
        /// UpdateDisposalWorkGroups event also triggers it.
        /// </summary>
        private void UpdateDisposalWorkGroups()
        {
            var localItems = new List<ContainerWorkEntity>();
            foreach (var item in RouteJob.ContainerWorkItems.Where(x => 
                         x.IsComplete && 
                         x.RejectReasonId == null && 
                         x.WorkType != ContainerWorkEntity.ContainerWorkType.Exchange && 
                         (x.DisposalRequirement == RequirementLevelEnum.Required || 
                          x.DisposalRequirement == RequirementLevelEnum.Mandatory)))
            {
                localItems.Add(item);
            }
            
            foreach (var groupName in localItems.Select(x => x.GroupName).Distinct())
            {
                var group = RouteJob.DisposalWorkGroups.FirstOrDefault(x => x.Name == groupName);
                if (group != null)
                {
                    group.Items = localItems.Where(x => x.GroupName == groupName).ToList();
                }
                else
                {
                    var newGroup = new ContainerWorkGroup
                    {
                        Name = groupName,
                        Items = localItems.Where(x => x.GroupName == groupName).ToList(),
                        IsExpanded = true
                    };
                    RouteJob.DisposalWorkGroups.Add(newGroup);   
                }
            }
        }

        /// <summary>
        /// Fills the action, container and material descriptions of every item from the lookup
        /// lists.
        /// </summary>
        private void UpdateDescriptions()
        {
            foreach (var item in RouteJob.ContainerWorkItems)
            {
                UpdateActionDescription(item);
                UpdateContainerDescription(item);
                UpdateMaterialDescription(item);
            }
        }

        // Get/set action description for the specified item
        private void UpdateActionDescription(ContainerWorkEntity item)
        {
            // Items without an ActionId are skipped. An id with no matching action leaves
            // ActionDescription unchanged and broadcasts a notification that names the id.
            if (item.ActionId != null)
            {
                var action = Actions.FirstOrDefault(x => x.GetId() == item.ActionId.Value);
                if (action != null)
                {
                    item.ActionDescription = action.Description;
                }
                else
                {
                    Broadcast(
                        new NotificationMessage(
                            "Exception - Action ID: " + item.ActionId + " not found on device",
                            true));
                        
                }
            }
        }
        
        // Get/set container description for the specified item
        private void UpdateContainerDescription(ContainerWorkEntity item)
        {
            // The container type is looked up for every item. When no type matches, Description
            // keeps its current value and a notification names the id.
            var containerType = ContainerTypes.FirstOrDefault(x => x.GetId() == item.ContainerTypeId);
            if (containerType != null)
            {
                item.Description = containerType.Description;   
            }
            else
            {
                Broadcast(
                    new NotificationMessage(
                        "Exception - Container Type ID: " + item.ContainerTypeId + " not found on device",
                        true));
            }
        }
        
        // Get/set material description for the specified item
        private void UpdateMaterialDescription(ContainerWorkEntity item)
        {
            // Skipped when MaterialId is null. An unmatched id leaves MaterialDescription
            // unchanged and broadcasts a notification.
            if (item.MaterialId != null)
            {
                var material = Materials.FirstOrDefault(x => x.GetId() == item.MaterialId.Value);
                if (material != null)
                {
                    item.MaterialDescription = material.Description;
                }
                else
                {
                    Broadcast(
                        new NotificationMessage(
                            "Exception - Material ID: " + item.MaterialId + " not found on device",
                            true));
                }
            }
        }
        
        // Get/set items with action descriptions specified - Items using a configured Action
        // Group the items by action description
        private void UpdateActionItems()
        {
            // Handles only the items that carry an ActionId.
            var actionItems = new List<ContainerWorkEntity>();
            var deliveries = new List<ContainerWorkEntity>();
            var removals = new List<ContainerWorkEntity>();
            
            actionItems.AddRange(RouteJob.ContainerWorkItems.Where(x => x.ActionId != null));

            foreach (var actionItem in actionItems)
            {
                // The group name becomes the action description, which stays null when the action
                // lookup failed.
                actionItem.GroupName = actionItem.ActionDescription;
            }

            deliveries.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Delivery));
            removals.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Removal));

            // A delivery with a non-blank reference is paired only when exactly one delivery and
            // exactly one removal share that reference. For example, deliveries A, A, B and
            // removals A, B pair only B. Here the pair is only flagged, and both keep their action
            // group name.
            foreach (var delivery in deliveries.Where(x => !String.IsNullOrWhiteSpace(x.ReferenceNumber)))
            {
                if (deliveries.Count(x => x.ReferenceNumber == delivery.ReferenceNumber) == 1 &&
                    removals.Count(x => x.ReferenceNumber == delivery.ReferenceNumber) == 1)
                {
                    var removal = removals.First(x => x.ReferenceNumber == delivery.ReferenceNumber);
                    delivery.IsExchange = true;
                    removal.IsExchange = true;
                }
            }
        }
        
        // Get/set items with no action description based on the work type (Repair, Exchange, Collect, Delivery, Removal)
        private void UpdateNonActionItems()
        {
            // Handles every item whose GroupName is still blank, including action items whose
            // description was not found.
            var actionItems = new List<ContainerWorkEntity>();
            var collects = new List<ContainerWorkEntity>();
            var repairs = new List<ContainerWorkEntity>();
            var deliveries = new List<ContainerWorkEntity>();
            var removals = new List<ContainerWorkEntity>();
            
            actionItems.AddRange(RouteJob.ContainerWorkItems.Where(x => string.IsNullOrWhiteSpace(x.GroupName)));
            
            collects.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Collect));
            foreach (var collect in collects)
            {
                // Collect items are labelled Collection, whether or not they have a reference.
                collect.GroupName = Resources.strings.Collection;
            }
            
            repairs.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Repair));
            foreach (var repair in repairs)
            {
                // Repair items are labelled Repair.
                repair.GroupName = Resources.strings.Repair;
            }
            
            deliveries.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Delivery));
            removals.AddRange(actionItems.Where(x => x.WorkType == ContainerWorkEntity.ContainerWorkType.Removal));

            // Uses the same exactly-one-each pairing rule as UpdateActionItems, but also relabels
            // both items of the pair as Exchange.
            foreach (var delivery in deliveries.Where(x => !String.IsNullOrWhiteSpace(x.ReferenceNumber)))
            {
                if (deliveries.Count(x => x.ReferenceNumber == delivery.ReferenceNumber) == 1 &&
                    removals.Count(x => x.ReferenceNumber == delivery.ReferenceNumber) == 1)
                {
                    var removal = removals.First(x => x.ReferenceNumber == delivery.ReferenceNumber);
                    delivery.GroupName = Resources.strings.Exchange;
                    removal.GroupName = Resources.strings.Exchange;
                    delivery.IsExchange = true;
                    removal.IsExchange = true;
                }
            }
            
            // Deliveries left unpaired are labelled Delivery; the IsExchange check keeps the
            // Exchange label on paired items. Items of any other work type keep their blank group
            // name.
            foreach (var delivery in deliveries.Where(x => !x.IsExchange))
            {
                delivery.GroupName = Resources.strings.Delivery;
            }
            
            // Removals left unpaired are labelled Removal.
            foreach (var removal in removals.Where(x => !x.IsExchange))
            {
                removal.GroupName = Resources.strings.Removal;
            }
        }

        /// <summary>
        /// Marks the selected item complete and stamps it with the device's local time.
        /// </summary>
        private void CompleteSelectedServiceItem()
        {
            // Update container work item details
            selectedServiceItem.IsComplete = true;
            selectedServiceItem.CompletedTimestamp = DateTime.Now;
            // The actual location is recorded only when the location manager reports a valid fix;
            // otherwise ActualLocation keeps its previous value.
            if (LocationManager.HasValidLocation())
            {
                // Latitude and longitude come from two separate GetCurrentLocation calls.
                selectedServiceItem.ActualLocation = new Entity.Location
                {
                    Latitude = LocationManager.GetCurrentLocation().Location.Latitude,
                    Longitude = LocationManager.GetCurrentLocation().Location.Longitude,
                };
            }
        }
        #endregion
    }
}
