using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IGarvoTraLoginView : ILoginView
    {
        Action TestPrinter { get; set; }
        void PerformPrinterTest();
    }
}
