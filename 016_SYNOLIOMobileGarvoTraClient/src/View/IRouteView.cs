using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Sync;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteView : IView
    {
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
