/*
 * Runs a route screen through its lifecycle and turns view actions into broadcast messages. On
 * initialisation it sets up the map and loads a private copy of the route's segments. On the first
 * opening of a route it also records a travel-to-work start and saves the route's start time.
 * Activation subscribes to location and app-data updates, pushes the held toggles and segments to
 * the view and refreshes messages. Deactivation reverses the subscriptions and reads the toggles
 * back. Data is read and written only through broadcast messages whose callbacks deliver the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Sync;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client;

public class RouteController : GarvoTraBaseController<IRouteView>
{
    /// <summary>
    /// Must be set before initialisation, because OnInitialised reads its StartRouteTime and
    /// RouteId, and most handlers use RouteId.
    /// </summary>
    public RouteEntity Route{ get; set; }

    /// <summary>
    /// Held while the screen is inactive: set true on initialisation, given to the view on
    /// activation and read back from it on deactivation.
    /// </summary>
    private bool _isTrackingEnabled;
    private bool _isCommuteRouteEnabled;

    /// <summary>
    /// Stays null until the GetRouteSegments callback runs, and that callback does not run when the
    /// route has no linked segments.
    /// </summary>
    private IList<RouteSegmentEntity> _routeSegments;

    public RouteController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
    {
    }

    /// <summary>
    /// Subscribed only between OnActivated and OnDeactivated.
    /// </summary>
    private void OnAppDataRefreshed(object sender, EventArgs e)
    {
        RefreshMessages();
    }

    public override void AttachView(IRouteView viewType)
    {
        View.CompleteRoute += OnCompleteRoute;
        View.Logout += OnLogout;
        View.Close += OnClose;
        View.StartBreak += OnStartBreak;
        View.RecordEvent += OnRecordEvent;
        View.RecordBlockageEvent += OnRecordBlockageEvent;
        View.RecordDisposalEvent += OnRecordDisposalEvent;
        View.RecordMiscEvent += OnRecordMiscEvent;
        View.RecordRefuelEvent += OnRecordRefuelEvent;
        viewType.RefreshMessages += OnRefreshMessages;
        viewType.SendMessage += OnSendMessage;
        viewType.ViewMessages += OnViewMessages;
    }

    /// <summary>
    /// A null location gives the view both a null position and a null bearing.
    /// </summary>
    private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
    {
        View.UpdateVehiclePosition(
            location != null ? new Position(location.Latitude, location.Longitude) : null, 
            location?.Bearing);
    }

    #region Route Actions

    protected override void OnInitialised(object sender, EventArgs e)
    {
        base.OnInitialised(sender, e);

        // Both toggles go back to true on every initialisation, whatever they were before.
        _isTrackingEnabled = true;
            _isCommuteRouteEnabled = true;

            View.InitialiseMap(GarvoTraConfigurationCollection.Instance.MapHostUrl,
                GarvoTraConfigurationCollection.Instance.InitialZoom,
                GarvoTraConfigurationCollection.Instance.DefaultCentre,
                GarvoTraConfigurationCollection.Instance.MapDebuggingPort);

            // OnActivated passes whatever _routeSegments holds at that moment to the view.
            GetRouteSegments(Route, routeSegments =>
            {
                // Copy the route segment list for sterilisation of edit over close
                _routeSegments = new List<RouteSegmentEntity>();
                foreach (var routeSegment in routeSegments)
                {
                    var segmentCopy = new RouteSegmentEntity();
                    SYNOLIO.Mobile.Entity.Util.CopyHelper.CopyEntity(routeSegment, segmentCopy);

                    _routeSegments.Add(segmentCopy);
                }
            });

            // Start actions when opening the route
            if (!Route.StartRouteTime.HasValue)
            {
                // Runs only while StartRouteTime is unset, so reopening a started route posts no
                // second travel-to-work record.
                var travelToWorkRangeMobileEntity = new TravelTimeEntity
                {
                    OwnerType = (int)EntityOwnerType.VehicleRoute,
                    OwnerId = Route.RouteId,
                    IsTravelToWork = true,
                    StartTimestamp = DateTime.Now,
                    OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                };
                GarvoTra.Client.Util.TimeRangeDateHelper.SetUtcDates(travelToWorkRangeMobileEntity);
                Broadcast(new PostEntityMessage<TravelTimeEntity>(travelToWorkRangeMobileEntity));

                // Mark the route as having been started
                Route.StartRouteTime = DateTime.Now;
                // Saving the start time is what keeps later openings from repeating this block.
                Broadcast(new SaveEntityMessage<RouteEntity>(Route));
            }

            // Called after the start time is set, so the view receives the route with it.
            View.SetRoute(Route);
    }

    protected override void OnActivated(object sender, EventArgs e)
    {
        base.OnActivated(sender, e);

        // Paired with the removals in OnDeactivated so that handlers are not added twice across
        // repeated activations.
        LocationManager.LocationUpdated += LocationUpdated;

        // Also refreshes messages whenever application data is refreshed while the screen is
        // active.
        ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;

        View.TrackingEnabled = _isTrackingEnabled;
            View.CommuteRouteEnabled = _isCommuteRouteEnabled;
            View.SetRouteSegments(_routeSegments);

            RefreshMessages();
    }

    protected override void OnDeactivated(object sender, EventArgs e)
    {
        base.OnDeactivated(sender, e);

        LocationManager.LocationUpdated -= LocationUpdated;
        ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

        // Reading the toggles back keeps the user's changes for the next activation.
        _isTrackingEnabled = View.TrackingEnabled;
            _isCommuteRouteEnabled = View.CommuteRouteEnabled;
    }


    #endregion

    /// <summary>
    /// Makes two lookups: all route-to-segment links, filtered to this route's RouteId, then all
    /// segments, inner-joined to those links on RouteSegmentId and ordered by Position. For
    /// example, links for this route to segments 3 and 5, with positions 2 and 1, give segment 5
    /// and then segment 3. A segment linked twice appears twice. The callback is skipped if either
    /// list is null or empty.
    /// </summary>
    private void GetRouteSegments(RouteEntity route, Action<IEnumerable<RouteSegmentEntity>> callback)
    {
        Broadcast(new GetAllEntitiesMessage<RouteRouteSegmentEntity>(routeRouteSegments =>
        {
            if (routeRouteSegments != null && routeRouteSegments.Any())
            {
                // This Where is deferred, so it is evaluated again when the later Join enumerates
                // it.
                var filteredRouteRouteSegments = routeRouteSegments.Where(rrs => rrs.RouteId == route.RouteId);

                if (filteredRouteRouteSegments != null && filteredRouteRouteSegments.Any())
                {
                    //get all routeSegments joined to filtered RouteRouteSegments
                    Broadcast(new GetAllEntitiesMessage<RouteSegmentEntity>(routeSegments =>
                    {
                        if (routeSegments != null && routeSegments.Any())
                        {
                            var orderedSegments = routeSegments.Join(filteredRouteRouteSegments,
                                rs => rs.RouteSegmentId, frrs => frrs.RouteSegmentId, (rs, frrs) => rs).OrderBy(rs => rs.Position);

                            callback?.Invoke(orderedSegments);
                        }
                    }));
                }
            }
        }));
    }

    /// <summary>
    /// Asks for confirmation first. Only a Yes answer completes the route. Completion then posts a
    /// closing travel record with IsTravelToWork false and an EndTimestamp, and closes the screen.
    /// </summary>
    private void OnCompleteRoute()
    {
        Broadcast(new ShowChoiceDialogMessage(
            this,
            Client.Resources.strings.Complete, Client.Resources.strings.AreYouSure, false,
            choice =>
            {
                if (choice == SYNOLIO.Mobile.Client.Request.Dialog.DialogChoice.Yes)
                {
                    Broadcast(new CompleteEntityMessage<RouteEntity>(Route, () =>
                    {
                        // Complete any travel to work ranges that have not yet been completed
                        var travelToWorkRangeMobileEntity = new TravelTimeEntity
                        {
                            OwnerType = (int)EntityOwnerType.VehicleRoute,
                            OwnerId = Route.RouteId,
                            IsTravelToWork = false,
                            EndTimestamp = DateTime.Now,
                            OffsetTicks = DateTimeOffset.Now.Offset.Ticks,
                            VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId
                        };
                        GarvoTra.Client.Util.TimeRangeDateHelper.SetUtcDates(travelToWorkRangeMobileEntity);
                        Broadcast(new PostEntityMessage<TravelTimeEntity>(travelToWorkRangeMobileEntity));

                        // Closing happens inside the completion callback, so the screen stays open
                        // until the route has been completed.
                        OnClose();
                    }));
                }
            }, true));
    }

    private void OnClose()
    {
        // Set before Close so the result is in place when the screen closes.
        CloseResult = true;
        Close();
    }

    #region Break

    /// <summary>
    /// The break is created with this route as its owner.
    /// </summary>
    private void OnStartBreak()
    {
        // Start a break from the current route
        BreakControllerHelper.CreateBreakControllerMessage(this,
            BreakTypeEnum.Break,
            EntityOwnerType.VehicleRoute, Route.RouteId);
    }

    #endregion

    #region Event

    private void OnRecordEvent()
    {
        // Each record handler passes the same owner type and RouteId; only the controller that is
        // opened differs.
        var parameters = new Dictionary<string, object>
        {
            {"OwnerType", EntityOwnerType.VehicleRoute},
            {"OwnerId", Route.RouteId}
        };

        Broadcast(new ShowControllerMessage<EventTypeSelectorController>(this, parameters));
    }

    private void OnRecordBlockageEvent()
    {
        var parameters = new Dictionary<string, object>
        {
            {"OwnerType", EntityOwnerType.VehicleRoute},
            {"OwnerId", Route.RouteId}
        };

        // The non-generic message names the controller by its Type instead of by a type argument.
        Broadcast(new ShowControllerMessage(this, typeof(RoadBlockageController), parameters));
    }

    private void OnRecordDisposalEvent()
    {
        var parameters = new Dictionary<string, object>
        {
            {"OwnerType", EntityOwnerType.VehicleRoute},
            {"OwnerId", Route.RouteId}
        };

        Broadcast(new ShowControllerMessage(this, typeof(DisposalTripController), parameters));
    }

    private void OnRecordMiscEvent()
    {
        var parameters = new Dictionary<string, object>
        {
            {"OwnerType", EntityOwnerType.VehicleRoute},
            {"OwnerId", Route.RouteId}
        };

        Broadcast(new ShowControllerMessage(this, typeof(MiscTimeSinkController), parameters));
    }

    private void OnRecordRefuelEvent()
    {
        var parameters = new Dictionary<string, object>
        {
            {"OwnerType", EntityOwnerType.VehicleRoute},
            {"OwnerId", Route.RouteId}
        };

        Broadcast(new ShowControllerMessage(this, typeof(RefuelEventController), parameters));
    }

    #endregion

    #region Message

    private void OnRefreshMessages()
    {
        RefreshMessages();
    }

    private void OnSendMessage(IMessage message)
    {
        // The `as` cast turns any message that is not a RouteMessageEntity into null.
        Broadcast(new PostCopyEntityMessage<RouteMessageEntity>(message as RouteMessageEntity));
    }

    private void OnViewMessages()
    {
        // The message browser is filtered by RouteId rather than by owner type and id.
        var parameters = new Dictionary<string, object>
        {
            { "RouteId", Route.RouteId}
        };

        Broadcast(new ShowControllerMessage<RouteMessageBrowserController>(this, parameters));
    }

    /// <summary>
    /// Fetches all route messages and keeps those whose OwnerId matches this route. The unread
    /// count includes only unread messages with direction FromForge; for example, two unread
    /// FromForge messages plus one read message give a count of 2.
    /// </summary>
    private void RefreshMessages()
    {
        Broadcast(new GetAllEntitiesMessage<RouteMessageEntity>(routeMessages =>
        {
            var messages = routeMessages.Where(m => m.OwnerId == Route.RouteId)
                .ToList();

            View.SetMessages(messages);

            View.SetMessagesUnreadCount(messages.Count(m => !m.IsRead && m.MessageDirection == MessageDirectionEnum.FromForge));
        }));
    }

    #endregion
}
