using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemsRejectView : IView
    {
        Action Cancel { get; set; }
        Action<string, bool> SortBy { get; set; }
        Action<string> FilterByStreet { get; set; }
        Action<HouseNumberEnum> FilterByHouseNumber { get; set; }
        Action<int> ReasonSelected { get; set; }
        Action<List<IRouteItemEntity>> RejectItems { get; set; }
        void SetReasons(List<ReasonEntity> RejectionReasons);
        void SetTitle(bool IsCalloutRejection);
        void SetStreets(List<string> StreetNames, string SelectedStreet);
        void SetItems(IList<IRouteItemEntity> items);
    }
}
