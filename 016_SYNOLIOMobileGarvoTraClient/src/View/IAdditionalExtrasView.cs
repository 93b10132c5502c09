using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IAdditionalExtrasView : IView
    {
        Action<List<WorkItemExtraEntity>, List<JobPriceEntity>> Save { get; set; }
        List<JobPriceEntity> SecondaryJobs { get; set; }
        List<WorkItemExtraEntity> WorkItemExtras { get; set; }
    }
}
