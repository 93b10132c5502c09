using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IVehicleSelectorView : IView
    {
        void InitiateLoadingUI();
        void CompleteLoadingUI();
    }
}
