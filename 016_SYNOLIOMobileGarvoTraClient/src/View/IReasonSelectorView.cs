using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IReasonSelectorView : IView
    {
        Action<ReasonEntity> SelectReason { get; set; }
        Action Cancel { get; set; }
        int RejectReasonId { get; set; }
        void SetReasons(List<ReasonEntity> reasons);
    }
}
