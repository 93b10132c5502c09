/*
 * Adds a vehicle identifier to records that belong to a vehicle.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IVehicleRecord
    {
        string VehicleId { get; set; }
    }
}
