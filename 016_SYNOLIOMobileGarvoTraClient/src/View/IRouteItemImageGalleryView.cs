using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemImageGalleryView : IView
    {
        Action<bool> Cancel { get; set; }
        Func<ImageFile, Task> DeletePhoto { get; set; }
        Func<ImageFile, Task> TakePhoto { get; set; }
        int PhotoLimit { get; set; }
        void HideButtons();
        bool DisableButtons { get; set; }
        int ButtonId { get; set; }
        IList<ImageFile> photos { get; }
        void ShowMandatoryMessage();
        Action Done { get; set; }
    }
}
