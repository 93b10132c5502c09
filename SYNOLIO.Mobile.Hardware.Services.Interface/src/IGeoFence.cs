/*
 * Defines a geofence as an identifier, a radius that may be null and a GPS location.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGeoFence : IRecord
    {
        String Id { get; set; }
        Double? Radius { get; set; }
        IGpsRecord Location { get; set; }
    }
}
