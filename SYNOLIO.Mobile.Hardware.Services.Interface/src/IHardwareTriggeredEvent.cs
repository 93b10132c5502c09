/*
 * Defines an outbound vehicle event with a timestamp, GPS position, event type and additional info
 * text.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public enum HardwareTriggeredEventType
    {
        Unspecified,
        ZeroWeightCount,
        NoRFIDReadCount,
        On,
        Off,
        Flexible,
        GeoFenceIn,
        GeoFenceOut,
        /// <summary>
        /// These aliases share the values of ZeroWeightCount and NoRFIDReadCount, so each alias
        /// compares equal to its original name.
        /// </summary>
        ZeroWeightCONSECUTIVELift = ZeroWeightCount,
        NoRFIDCONSECUTIVETagLift = NoRFIDReadCount
    }

    public interface IHardwareTriggeredEvent : IOutboundRecord, IRecord, IGpsLocation, IVehicleRecord
    {
        DateTime HardwareTriggeredEventTimestamp { get; set; }
        HardwareTriggeredEventType EventType { get; set; }
        string AdditionalInfo { get; set; }
    }
}
