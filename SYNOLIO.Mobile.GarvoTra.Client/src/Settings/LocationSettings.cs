/*
 * Holds the device's latest location fix (position, optional bearing, altitude, speed, precision
 * and UTC time) plus constant tilt and zoom values for tracking.
 */
using SYNOLIO.Mobile.Entity.Mapping;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Settings
{
    public class LocationSettings
    {
        public double? CurrentBearing { get; set; }
        public GPSCoordinate CurrentPosition { get; set; }
        public double CurrentAltitude { get; set; }
        public double CurrentSpeed { get; set; }
        public double Precision { get; set; }
        public DateTime TimeStampUTC { get; set; }

        public const float TrackingTilt = 0;

        public const float TrackingZoom = 18;
    }
}
