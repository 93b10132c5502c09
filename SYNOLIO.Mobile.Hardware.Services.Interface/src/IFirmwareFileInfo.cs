namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    /// <summary>
    /// File info for firmware, adding a version string and free-form extra information.
    /// </summary>
    public interface IFirmwareFileInfo : IFileInfo
    {
        /// <summary>
        /// In format x.y.z
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        string FirmwareVersion { get; }

        /// <summary>
        /// Hold to-be-determined extra info on the firmware.
        /// </summary>
        /// <value>
        /// The firmware version additional information.
        /// </value>
        string FirmwareVersionAdditionalInfo { get; }
    }
}
