using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System.Linq;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// The controller for the reject of selected route items. The selected items of the route group are rejected
    /// with the selected reason and saved.
    /// </summary>
    public class RouteItemsRejectController : GarvoTraBaseController<IRouteItemsRejectView>
    {
        /// <summary>
        /// Stores if the list should be in descending order or not
        /// </summary>
        private bool IsOrderDesc = false;

        /// <summary>
        /// Stores the selected reason to reject by.
        /// </summary>
        private ReasonEntity SelectedReason;


        /// <summary>
        /// Stores the selected house number filter.
        /// </summary>
        private HouseNumberEnum SelectedHouseFilter;

        /// <summary>
        /// The route from which to pull data from.
        /// </summary>
        public CollectionRouteEntity Route
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the group of items to list.
        /// </summary>
        public RouteGroupEntity RouteGroup
        {
            get; set;
        }

        /// <summary>
        /// Stores a list of grouped items
        /// </summary>
        private List<IRouteItemEntity> GroupedItems = new List<IRouteItemEntity>(); 

        /// <summary>
        /// Stores the selected sort by attribute.
        /// </summary>
        private string SelectedSortBy = string.Empty;


        /// <summary>
        /// Stores the selected street filter.
        /// </summary>
        private string SelectedStreet = string.Empty;

        /// <summary>
        /// Gets or sets the reasons list.
        /// </summary>
        public List<ReasonEntity> Reasons
        {
            get; set;
        }
        /// <summary>
        /// Indicates whether this is a rejection of a callout item or not
        /// </summary>
        public bool IsCalloutRejection { get; set; }
        public RouteItemsRejectController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Attach to events on the view which directly affect the controller
        /// </summary>
        /// <param name="viewType">The view whose events we are attaching to</param>
        public override void AttachView(IRouteItemsRejectView viewType)
        {
            viewType.Cancel += OnCancel;
            viewType.SortBy += OnSortBy;
            viewType.FilterByStreet += OnFilterByStreet;
            viewType.FilterByHouseNumber += OnFilterByHouseNumber;
            viewType.ReasonSelected += OnReasonSelected;
            viewType.RejectItems += OnRejectItems;
        }

        /// <summary>
        /// What to do when the screen becomes active
        /// </summary>
        /// <param name="sender">Who is sending the activate event</param>
        /// <param name="e">Event related argument</param>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            View.SetReasons(Reasons);
            Refresh();
            View.SetTitle(IsCalloutRejection);
        }

        /// <summary>
        /// The handler for the event that sorting is required
        /// </summary>
        /// <param name="Name">Name of the sort option</param>
        /// <param name="Decending">True if the list should be decending, false otherwise</param>
        private void OnSortBy(string Name, bool Decending = false)
        {
            // Re-sorts only when the option or its direction actually changes, so repeated taps on
            // the same choice skip the refresh.
            if (SelectedSortBy != Name || IsOrderDesc != Decending)
            {
                SelectedSortBy = Name;
                IsOrderDesc = Decending;
                Refresh();
            }
        }

        /// <summary>
        /// The handler for the event that filtering by street is required
        /// </summary>
        /// <param name="Street"></param>
        private void OnFilterByStreet(string Street)
        {
            // Refreshes only on a real change. An empty or whitespace street removes the street
            // filter in Refresh.
            if (SelectedStreet != Street)
            {
                SelectedStreet = Street;
                Refresh();
            }
        }

        /// <summary>
        /// The handler for the event that filtering by house number is required.
        /// </summary>
        /// <param name="houseNumberFilter"></param>
        private void OnFilterByHouseNumber(HouseNumberEnum houseNumberFilter)
        {
            // Refreshes only on a real change. Values other than Odd and Even leave the list
            // unfiltered by house number.
            if (SelectedHouseFilter != houseNumberFilter)
            {
                SelectedHouseFilter = houseNumberFilter;
                Refresh();
            }
        }


        /// <summary>
        /// Occurs when [reason selected].
        /// </summary>
        /// <param name="index">The index.</param>
        private void OnReasonSelected(int index)
        {
            //Find the associated reason based on index and set it
            if (index >= 0 && index < Reasons.Count)
            {
                // Reasons must already be set (OnActivated passes it to the view), or Count
                // throws.
                SelectedReason = Reasons[index];
            }
            else
            {
                //Something went wrong, so just clear the selection
                SelectedReason = null;
            }
        }


        /// <summary>
        /// Occurs when [reject items].
        /// </summary>
        /// <param name="Items">The items.</param>
        private void OnRejectItems(List<IRouteItemEntity> Items)
        {
            // A null or empty selection does nothing and shows no confirmation dialog.
            if (Items != null && Items.Count > 0)
            {
                this.Broadcast(new ShowChoiceDialogMessage(this, strings.Reject, strings.AreYouSure, false, choice =>
                {
                    // Any choice other than Ok leaves every item untouched.
                    if (choice == DialogChoice.Ok)
                    {
                        foreach (IRouteItemEntity target in Items)
                        {
                            // Either branch removes the item from the next Refresh, because that
                            // list keeps only items that are not complete and have no
                            // driver-queued timestamp.
                            if (IsCalloutRejection)
                            {
                                // If rejecting a callout item sets IsComplete to true
                                target.IsComplete = true;
                            }
                            else
                            {
                                //Stop the items being queued, since we don't want to rejct them within the device
                                target.QueuedByDriverTimestamp = DateTime.Now;
                            }

                            // Existing actioned information is kept as is, so the location and
                            // vehicle record where the item was first actioned.
                            if (target.ActionedInformation == null)
                            {
                                target.ActionedInformation = new ActionedInformation();

                                // Without a valid fix, the coordinates are stored as null instead
                                // of a stale position.
                                if (LocationManager.HasValidLocation())
                                {
                                    target.ActionedInformation.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
                                    target.ActionedInformation.Longitude = LocationManager.GetCurrentLocation().Location.Longitude;
                                }
                                else
                                {
                                    target.ActionedInformation.Latitude = null;
                                    target.ActionedInformation.Longitude = null;
                                }

                                target.ActionedInformation.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
                            }
                            // With no reason selected, the item gets id 0 and an empty
                            // description. Because the id is then non-null, the item still drops
                            // out of the list on refresh.
                            target.RejectReasonId = SelectedReason != null ? SelectedReason.ReasonId : 0;
                            target.RejectReasonDescription = SelectedReason != null ? SelectedReason.Description : string.Empty;

                            //Save to the database - NOTE: We need to save each item, as entity service will reject the request otherwise
                            switch (target.WorkItemType)
                            {
                                // Each item is saved on its own. Only Visit and Job items are
                                // broadcast for saving; other work item types are changed in
                                // memory only.
                                case WorkItemType.Visit:
                                    RouteVisitEntity routeVisit = target as RouteVisitEntity;

                                    this.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit));
                                    break;
                                case WorkItemType.Job:
                                    RouteJobEntity job = target as RouteJobEntity;

									this.Broadcast(new SaveEntityMessage<RouteJobEntity>(job));
                                    break;
                            }
                        }

                        // If rejecting a callout item, update the route groups pending count and rejected count properties
                        if (IsCalloutRejection)
                        {
                            // The counters move by the number of items just rejected, e.g. 5
                            // pending and 2 rejected become 2 and 5 after rejecting 3. The route
                            // is saved only when the group is found in it.
                            var existingRouteGroup = Route.RouteGroups.FirstOrDefault(x => x.RouteGroupId == RouteGroup.RouteGroupId);
                            if (existingRouteGroup != null)
                            {
                                existingRouteGroup.RejectedCalloutItems += Items.Count;
                                existingRouteGroup.PendingCalloutItems -= Items.Count;
                                this.Broadcast(new SaveEntityMessage<CollectionRouteEntity>(Route));
                            }
                        }

                        // Rebuilds the list so the items just rejected disappear from it.
                        Refresh();
                    }
                }, true));
            }
        }

        /// <summary>
        /// What to do when we want to cancel the request, we should just close the view
        /// </summary>
        private void OnCancel()
        {
            //Just close the window
            Close();
        }

        /// <summary>
        /// Updates the streets list
        /// </summary>
        private void UpdateStreets()
        {
            //Push the item street's into a list and sort it
            List<string> streets = new List<string>();
            foreach (IRouteItemEntity target in GroupedItems)
            {
                // Blank and duplicate streets are skipped, so each street appears once in the
                // filter choices.
                if (!string.IsNullOrWhiteSpace(target.AddressLine1) && !streets.Contains(target.AddressLine1))
                {
                    streets.Add(target.AddressLine1);
                }
            }
            streets.Sort();

            // The current street selection is passed back so the view can keep it selected.
            View.SetStreets(streets, SelectedStreet);
        }

        /// <summary>
        /// Refreshes the internal grouped items for.
        /// </summary>
        private void RefreshGroupedItems()
        {
            // Needs a saved route (id above zero) and a group; otherwise GroupedItems keeps its
            // previous contents.
            if (Route != null && Route.RouteId > 0 && RouteGroup != null)
            {
                RouteItemHelper.GetRouteItems(this, Route, 
                    delegate(IList<IRouteItemEntity> routeItems)
                    {

                        // Only open items count: not complete, not yet rejected and not queued by
                        // the driver.
                        List<IRouteItemEntity> items = routeItems.Where(ri => ri.IsComplete == false && ri.RejectReasonId == null && ri.QueuedByDriverTimestamp == null).ToList();
                        if (IsCalloutRejection)
                        {
                            // For a callout rejection, only callouts that have not been accepted
                            // can be rejected.
                            items = items.Where(r => r.IsCallout && !r.IsCalloutAccepted).ToList();

                        } else
                        {
                            // For normal rejection, callouts appear only after they have been
                            // accepted.
                            items = items.Where(r => !r.IsCallout || (r.IsCallout && r.IsCalloutAccepted)).ToList();
                        }
                        // Items without a group id are excluded.
                        GroupedItems = items.Where(ri => ri.RouteGroupId.HasValue && ri.RouteGroupId.Value == RouteGroup.RouteGroupId).ToList();
                        UpdateStreets();
                    });


                
            }
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        private void Refresh()
        {
            RefreshGroupedItems();

  
            List<IRouteItemEntity> items = new List<IRouteItemEntity>();
            List<IRouteItemEntity> source = GroupedItems;

            // With no grouped items, the view receives an empty list and no filter or sort runs.
            if (source.Count > 0)
            {

                if (!string.IsNullOrWhiteSpace(SelectedStreet))
                {
                    // An exact, case-sensitive match against the first address line.
                    source = source.Where(ri => ri.AddressLine1 == SelectedStreet).ToList();
                }

                switch (SelectedHouseFilter)
                {
                    // Null or non-numeric house numbers, e.g. "12A", are dropped by both the odd
                    // and even filters.
                    case HouseNumberEnum.Odd:
                        foreach (IRouteItemEntity target in source)
                        {
                            if (target.HouseNumber != null)
                            {
                                int houseNumber;
                                if (int.TryParse(target.HouseNumber, out houseNumber))
                                {
                                    if (houseNumber % 2 == 1)
                                    {
                                        items.Add(target);
                                    }
                                }
                            }
                        }
                        source = items;
                        break;
                    case HouseNumberEnum.Even:
                        foreach (IRouteItemEntity target in source)
                        {
                            if (target.HouseNumber != null)
                            {
                                int houseNumber;
                                if (int.TryParse(target.HouseNumber, out houseNumber))
                                {
                                    if (houseNumber % 2 == 0)
                                    {
                                        items.Add(target);
                                    }
                                }
                            }
                        }
                        source = items;
                        break;
                }


                switch (SelectedSortBy)
                {
                    case ("HouseNumber"):
                        // Sorting by length first keeps numeric order for plain numbers: "9",
                        // "10", "100" instead of "10", "100", "9". Blank house numbers are put
                        // after all others.
                        var numbers = source.Where(ri => !string.IsNullOrWhiteSpace(ri.HouseNumber)).OrderBy(ri => ri.HouseNumber.Length).ThenBy(ri => ri.HouseNumber).ToList();
                        var empty = source.Where(ri => string.IsNullOrWhiteSpace(ri.HouseNumber)).ToList();
                        source.Clear();
                        source.AddRange(numbers);
                        source.AddRange(empty);
                        break;
                    case ("StreetName"):
                        source = source.OrderBy(ri => ri.AddressLine1).ToList();
                        break;
                    case ("Proximity"):
                        // Items with no proximity are appended last in both ascending and
                        // descending order.
                        var hasProximity = source.Where(ri => ri.ProximityMeters.HasValue).ToList();
                        var noProximity = source.Where(ri => !ri.ProximityMeters.HasValue).ToList();
                        if (IsOrderDesc)
                        {
                            source = hasProximity.OrderByDescending(ri => ri.ProximityMeters).ToList();
                        }
                        else
                        {
                            source = hasProximity.OrderBy(ri => ri.ProximityMeters).ToList();
                        }
                        source.AddRange(noProximity);
                        break;
                    default:
                        // Route order by Position applies when no sort is chosen or the name is
                        // not recognised.
                        source = source.OrderBy(ri => ri.Position).ToList();
                        break;
                }
            }

            View.SetItems(source);
        }
    }
}
