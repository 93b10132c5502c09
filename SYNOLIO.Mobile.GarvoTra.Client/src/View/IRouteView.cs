/*
 * Contract for the route screen. The Action properties are handlers assigned from outside the
 * view, and SendMessage takes the message entity. The void methods push the map set-up, route,
 * segments, vehicle position and messages into the view. The two bool properties are read and
 * written as plain state.
 */
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteView : IView
    {
        /// <summary>
        /// Declared with new, so this Close is a separate member from any Close inherited from
        /// IView. Which one a caller reaches depends on whether its reference is typed as
        /// IRouteView or as IView.
        /// </summary>
        new Action Close { get; set; }
        Action CompleteRoute { get; set; }
        Action Logout { get; set; }
        Action StartBreak { get; set; }
        Action RecordEvent { get; set; }
        Action RecordBlockageEvent { get; set; }
        Action RecordDisposalEvent { get; set; }
        Action RecordMiscEvent { get; set; }
        Action RecordRefuelEvent { get; set; }
        Action RefreshMessages { get; set; }
        Action<RouteMessageEntity> SendMessage { get; set; }
        Action ViewMessages { get; set; }
        void UpdateVehiclePosition(Position coordinate, double? bearing);
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        void SetRoute(RouteEntity route);
        bool TrackingEnabled { get; set; }
        bool CommuteRouteEnabled { get; set; }
        void SetRouteSegments(IEnumerable<RouteSegmentEntity> routeSegments);
        void SetMessages(IList<RouteMessageEntity> messages);
        void SetMessagesUnreadCount(int unreadCount);
    }
}
