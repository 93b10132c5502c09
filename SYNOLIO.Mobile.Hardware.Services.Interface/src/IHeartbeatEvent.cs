/*
 * Defines an outbound vehicle report with per-interval speed and lift count, daily lift count and
 * weight, cumulative distance, driver and route identifiers, flexible data and a GPS location.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IHeartbeatEvent : IOutboundRecord, IRecord, IVehicleRecord
    {
        DateTime HeartbeatEventTimestamp { get; set; }
        double AverageSpeedPerInterval { get; set; }
        int LiftsCountPerDay { get; set; }
        int LiftsCountPerInterval { get; set; }
        double CumulativeWeightPerDay { get; set; }
        double CumulativeDistance { get; set; }
        string DriverId { get; set; }
        string RouteId { get; set; }
        string FlexibleData { get; set; }
        IGpsRecord Location { get; set; }
    }
}
