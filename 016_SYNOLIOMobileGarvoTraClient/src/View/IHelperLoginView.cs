using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Services;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IHelperLoginView : IView
    {
        bool IsScannerActive { get; }
        Action<HelperLoginModel> ScanQrResult { get; set; }
    }
}
