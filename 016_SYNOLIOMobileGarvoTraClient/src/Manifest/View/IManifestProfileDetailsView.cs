using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest.View
{
    public interface IManifestProfileDetailsView : IView
    {
        Action CloseAction { get; set; }
        void SetProfile(CustomerSiteManifestMaterialProfileEntity profile);
    }
}
