/*
 * Defines an outbound status snapshot with a timestamp, an installation GUID and a nested hardware
 * status.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IStatus : IOutboundRecord, IRecord
    {
        DateTime Timestamp { get; set; }
        Guid InstallationGuid { get; set; }

        IHardwareStatus HardwareStatus { get; set; }
    }
}
