/*
 * Forwards a request to connect the hardware client to the shared HardwareService singleton. The
 * service reports the outcome through the supplied callback as true or false.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Request;
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.HardwareIntegration
{
    public class ConnectTcpHardwareServiceClientRequestAgent : RequestAgent<ConnectTcpHardwareServiceClientRequest>, IConnectTcpHardwareServiceClientRequestAgent
    {
        public ConnectTcpHardwareServiceClientRequestAgent(IBroadcastController broadcastController,
            IRequestManager requestManager)
            : base(broadcastController, requestManager)
        {

        }

        public void ConnectTcpHardwareServiceClient(object owner, Action<bool> connectTcpHardwareServiceClientCallback)
        {
            // The callback receives true when no client has been initialised yet, because the
            // service skips the connect call in that case.
            HardwareService.Instance.ConnectTcpHardwareService(owner, connectTcpHardwareServiceClientCallback);
        }
    }
}
