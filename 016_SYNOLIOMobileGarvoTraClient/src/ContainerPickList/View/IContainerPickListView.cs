using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList.View
{
    public interface IContainerPickListView : IView
    {
        Action StartRouteConfirmed { get; set; }
        void SetStartRouteButtonVisible(bool visible);
        void SetPickList(IList<ContainerPickListItem> pickList);
    }
}
