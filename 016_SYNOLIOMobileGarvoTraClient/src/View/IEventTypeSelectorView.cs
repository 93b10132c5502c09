using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IEventTypeSelectorView : IView
    {
        Action<EventType> Select { get; set; }
        Action Cancel { get; set; }
    }
}
