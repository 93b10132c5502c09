/*
 * Client request that carries configuration settings as string pairs, whose keys can be
 * HardwareConfigurationSettingKeys names, and is tied to its reply by RequestId.
 */
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class SetHardwareConfigurationSettingsRequestMessage : ClientMessage, IRequestMessage
    {
        public Dictionary<string, string> Settings { get; set; }

        public Guid RequestId { get; set; }
    }
}
