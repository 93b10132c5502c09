using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Breaks.View
{
    public interface IBreakView : IView
    {
        Action OnViewClosed { get; set; }
        Action OnBreakEnd { get; set; }
        void SetTitle(BreakTypeEnum breakType);
        void SetStartTime(DateTime time);
    }
}
