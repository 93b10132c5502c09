/*
 * Combines status, location history and vehicle id with a trail of GPS records.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IVehicleStatus : IVehicleRecord, IStatus, IOutboundRecord, IRecord, ILocationHistory
    {
        IGpsRecord[] VehicleTrail { get; set; }
    }
}
