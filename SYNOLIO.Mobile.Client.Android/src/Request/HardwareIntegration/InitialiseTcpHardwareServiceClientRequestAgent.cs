/*
 * Forwards initialisation of the TCP hardware client to the HardwareService singleton, supplying
 * the server name and credentials and receiving the newly built client through the callback. This
 * step must run before the connect and disconnect agents have a client to act on.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.Droid.v1;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.HardwareIntegration
{
    public class InitialiseTcpHardwareServiceClientRequestAgent : RequestAgent<InitialiseTcpHardwareServiceClientRequest>, IInitialiseTcpHardwareServiceClientRequestAgent
    {
        public InitialiseTcpHardwareServiceClientRequestAgent(IBroadcastController broadcastController,
            IRequestManager requestManager)
            : base(broadcastController, requestManager)
        {

        }

        public void InitialiseTcpHardwareServiceClient(object owner, string serverName, string username, string password, Action<HardwareServicesClient> initialiseTcpHardwareServiceClientCallback)
        {
            // Each call replaces any client built earlier, disconnecting it first if it is still
            // connected.
            HardwareService.Instance.InitialiseTcpHardwareService(owner, serverName, username, password, initialiseTcpHardwareServiceClientCallback);
        }
    }
}
