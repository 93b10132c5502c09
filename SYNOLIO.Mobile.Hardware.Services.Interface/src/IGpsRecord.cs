/*
 * Adds nullable accuracy, altitude accuracy, speed and bearing to a GPS position and altitude.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGpsRecord : IGpsLocation, IGpsAltitude
    {
        Double? Accuracy { get; set; }
        Double? AltitudeAccuracy { get; set; }
        Double? Speed { get; set; }
        Double? Bearing { get; set; }
    }
}
