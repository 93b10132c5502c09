using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IContainerWorkItemReasonSelectorView : IReasonSelectorView
    {
        System.Action TakePhoto { get; set; }
        System.Action<ImageFile> DeletePhoto { get; set; }
        void SetContainerWorkItem(ContainerWorkEntity containerItem);
        IList<ImageFile> photos { get; }
        void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType);
    }
}
