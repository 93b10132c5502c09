using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManifestEditView : IView
    {
        System.Action Cancel { get; set; }
        System.Action<ManifestLabelEntity, bool> Save { get; set; }
        void SetContainerTypes(IList<ContainerTypeEntity> containerTypes);
        void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes);
        void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure);
        void SetLabel(ManifestLabelEntity label);
        ManifestLabelEntity GetLabel();
    }
}
