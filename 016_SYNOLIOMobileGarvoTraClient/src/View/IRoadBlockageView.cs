using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRoadBlockageView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        Action TakePhoto { get; set; }
        Action SetStartTimeNow { get; set; }
        Action SetEndTimeNow { get; set; }
        Action Reset { get; set; }
        void SetRoadBlockage(RoadBlockageEntity roadBlockageEntity);
        void SetPhoto(byte[] photoBytes);
    }
}
