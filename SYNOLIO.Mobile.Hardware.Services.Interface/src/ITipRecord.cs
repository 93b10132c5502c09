/*
 * Defines a record that is both inbound and outbound, joining weighing, GPS position, vehicle and
 * tip location.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface ITipRecord : IInboundRecord, IRecord, IOutboundRecord, IGpsLocation, IWeighing, IVehicleRecord
    {
        Guid TipLocationGuid { get; set; }
        string TipLocationDescription { get; set; }
    }
}
