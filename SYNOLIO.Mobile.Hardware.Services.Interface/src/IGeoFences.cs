/*
 * Defines an inbound record that delivers an array of geofences.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGeoFences : IInboundRecord, IRecord
    {
        IGeoFence[] GeoFences { get; set; }
    }
}
