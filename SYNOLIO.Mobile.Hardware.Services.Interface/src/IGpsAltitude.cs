/*
 * Holds an altitude that may be null, kept apart from latitude and longitude.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGpsAltitude
    {
        Double? Altitude { get; set; }
    }
}
