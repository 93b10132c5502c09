using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobScanView : IRouteJobView
    {
        Action AddExpectedItem { get; set; }
        Action<Guid> RemoveCollectedItem { get; set; }
        Action<Guid> ShowScannedItems { get; set; }
    }
}
