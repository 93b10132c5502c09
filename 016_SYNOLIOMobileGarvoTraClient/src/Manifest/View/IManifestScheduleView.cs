using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest.View
{
    public interface IManifestScheduleView : IScheduleView
    {
        Action<CollectionJobEntity> OpenJobForManifest { get; set; }
        Action<CollectionJobEntity> DoManifestJobWorkflow { get; set; }
    }
}
