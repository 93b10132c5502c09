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
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemReasonSelectorView : IReasonSelectorView
    {
        Func<ImageFile, Task> TakePhoto { get; set; }
        Func<ImageFile, Task> DeletePhoto { get; set; }
        void SetRouteItem(IRouteItemEntity routeItem);
        IList<ImageFile> photos { get; }
        void ShowMandatoryMessage();
    }
}
