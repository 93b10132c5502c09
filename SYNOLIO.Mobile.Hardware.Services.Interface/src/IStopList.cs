/*
 * Defines an inbound record that delivers a stop list as an array of tag strings.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IStopList : IInboundRecord, IRecord
    {
        string[] BlackListTags { get; set; }
    }
}
