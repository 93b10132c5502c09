using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobNestedView : IRouteJobView
    {
        System.Action UpdateDisposalWorkGroups { get; set; }
        System.Action<ContainerWorkEntity> DisposalItemSelected { get; set; }
        System.Action OpenDisposalItem { get; set; }
        System.Action<ContainerWorkEntity> ServiceItemSelected { get; set; }
        System.Action CompleteServiceItem { get; set; }
        System.Action RejectServiceItem { get; set; }
        System.Action OpenServiceItem { get; set; }
        System.Action NavigateToServiceItem { get; set; }
        void SetSelectedServiceItem(ContainerWorkEntity item);
        void SetSelectedDisposalItem(ContainerWorkEntity item);
    }
}
