using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
    public interface IVehicleCheckViewerView : IView
    {
        Action<VehicleCheckEntity> OpenVehicleCheck { get; set; }
        void SetVehicle(VehicleEntity vehicle);
        void SetPersistedVehicleChecks(IList<VehicleCheckEntity> persistedVehicleChecks);
        void SetVehicleCheck(VehicleCheckEntity vehicleCheck);
    }
}
