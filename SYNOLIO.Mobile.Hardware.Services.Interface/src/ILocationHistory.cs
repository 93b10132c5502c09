/*
 * Defines an outbound record that holds a series of GPS locations.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface ILocationHistory : IOutboundRecord, IRecord
    {
        IGpsLocation[] LocationHistory { get; set; }
    }
}
