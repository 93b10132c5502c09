/*
 * Adds an export reference to a record, and outbound records derive from it.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IOutboundRecord : IRecord
    {
        string ExportReference { get; set; }
    }
}
