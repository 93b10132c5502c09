/*
 * Browser for persisted vehicle checks of one vehicle. The view raises OpenVehicleCheck with the
 * chosen check and is then given that check and its photos.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
    public interface IVehicleCheckViewerView : IView
    {
        Action<VehicleCheckEntity> OpenVehicleCheck { get; set; }
        void SetVehicle(VehicleEntity vehicle);
        void SetPersistedVehicleChecks(IList<VehicleCheckEntity> persistedVehicleChecks);
        void SetVehicleCheck(VehicleCheckEntity vehicleCheck);
        void SetPhotos(IList<SYNOLIO.Mobile.Client.IO.ImageFile> photos);
    }
}
