using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobInstallationView : IRouteJobView
    {
        Action<List<int>> AddRouteJobCharges { get; set; }
        Action<List<int>> AddRouteJobConsumables { get; set; }
        Action<int, decimal?> UpdateRouteJobCharge { get; set; }
        Action<int> RemoveRouteJobCharge { get; set; }
        Action<int> RemoveRouteJobConsumable { get; set; }
        Action<int, decimal?> UpdateRouteJobConsumable { get; set; }
        Action CalculateCosts { get; set; }
        Action<RouteJobPayment> UpdateRouteJobPayment { get; set; }
        Action<Guid> RemoveRouteJobPayment { get; set; }
        void SetCharges(List<RouteJobCharge> charges);
        void SetConsumables(List<RouteJobConsumable> consumables);
        void SetPayments(List<RouteJobPayment> payments);
    }
}
