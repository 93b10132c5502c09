using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteJobLoadInspectionView : IView
    {
        Action<bool> Cancel { get; set; }
        List<InspectionMaterial> InspectionMaterials { get; set; }
        void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType);
        IRouteItemEntity RouteItem { get; set; }
    }
}
