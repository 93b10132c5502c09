/*
 * Extends firmware file info with a framework version and a hardware configuration type, both
 * getter-only.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    /// <summary>
    /// Vehicle Data Hub
    /// </summary>
    public interface IVDHFirmwareFileInfo : IFirmwareFileInfo, IFileInfo, IInboundRecord, IRecord
    {
        string FrameworkVersion { get; }

        string HardwareConfigurationType { get; }
    }
}
