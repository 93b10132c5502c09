/*
 * Broadcast message carrying an owning controller, a server name, credentials and a callback for
 * setting up a TCP hardware services client. The constructor fixes every value and exposes it
 * read-only. The handler copies the values into a request, and the callback later receives the
 * HardwareServicesClient. Nothing is checked here, so a null callback is rejected only once the
 * request is built.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public class InitialiseTcpHardwareServiceClientMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }

        public string ServerName { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public Action<HardwareServicesClient> HardwareServicesClientInitialised { get; private set; }

        public InitialiseTcpHardwareServiceClientMessage(IController owner,
                                                            string serverName,
                                                            string userName,
                                                            string password,
                                                            Action<HardwareServicesClient> hardwareServicesClientInitialised)
        {
            Owner = owner;
            ServerName = serverName;
            UserName = userName;
            Password = password;
            HardwareServicesClientInitialised = hardwareServicesClientInitialised;
        }
    }
}
