using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IInspectionWizardView : IRouteItemImageGalleryView
    {
    }
}
