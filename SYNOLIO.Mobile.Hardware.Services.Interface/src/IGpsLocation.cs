/*
 * Holds a latitude and longitude pair with the timestamp of the GPS fix.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGpsLocation
    {
        Double Latitude { get; set; }
        Double Longitude { get; set; }
        DateTime GpsTimestamp { get; set; }
    }
}
