using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManifestPrintView : IView
    {
        Action Cancel { get; set; }
        Action Print { get; set; }
        void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes);
        void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure);
        void SetMaterialProfiles(IList<CustomerSiteManifestMaterialProfileEntity> profiles);
        void SetContainerTypes(IList<ContainerTypeEntity> containerTypes);
        void SetMaterialProfile(CustomerSiteManifestMaterialProfileEntity profile);
        void SetJob(JobEntity job);
        void SetCount(int count);
        CustomerSiteManifestMaterialProfileEntity GetMaterialProfile();
        int GetCount();
        ContainerTypeEntity GetContainerType();
        ManifestContainerTypeEntity GetManifestContainerType();
        UnitOfMeasurement GetUnitOfMeasure();
        decimal? GetTrackingQuantity();
    }
}
