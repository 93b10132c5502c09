/*
 * Server reply to a settings request, matched to it by RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class SetHardwareConfigurationSettingsResponseMessage : ServerMessage, IResponseMessage
    {
        public Guid RequestId { get; set; }
    }
}
