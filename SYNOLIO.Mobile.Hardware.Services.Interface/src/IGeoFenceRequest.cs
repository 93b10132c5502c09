/*
 * Defines an outbound record that is tied to a vehicle and carries a geofence timestamp.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGeoFenceRequest : IOutboundRecord, IRecord, IVehicleRecord
    {
        DateTime GeoFenceTimestamp { get; set; }
    }
}
