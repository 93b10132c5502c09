/*
 * Adds an import reference to a record, and inbound records derive from it.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IInboundRecord : IRecord
    {
        string ImportReference { get; set; }
    }
}
