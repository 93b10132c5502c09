/*
 * Defines an inbound record that delivers settings through a getter-only array.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface ISettings : IInboundRecord, IRecord
    {
        ISetting[] Settings { get; }
    }
}
