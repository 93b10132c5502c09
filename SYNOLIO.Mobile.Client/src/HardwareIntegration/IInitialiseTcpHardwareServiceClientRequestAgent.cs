/*
 * Request agent that builds a TCP hardware-service client from a server name, user name and
 * password. It hands the HardwareServicesClient to a callback instead of returning it.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public interface IInitialiseTcpHardwareServiceClientRequestAgent : IRequestAgent<InitialiseTcpHardwareServiceClientRequest>
    {
        void InitialiseTcpHardwareServiceClient(object owner, string serverName, string username, string password,
            Action<HardwareServicesClient> getTcpHardwareServiceClientCallback);
    }
}
