/*
 * Forwards a request to disconnect the hardware client to the shared HardwareService singleton,
 * passing the caller's callback through unchanged.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Request;
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.HardwareIntegration
{
    public class DisconnectTcpHardwareServiceClientRequestAgent : RequestAgent<DisconnectTcpHardwareServiceClientRequest>, IDisconnectTcpHardwareServiceClientRequestAgent
    {
        public DisconnectTcpHardwareServiceClientRequestAgent(IBroadcastController broadcastController,
            IRequestManager requestManager)
            : base(broadcastController, requestManager)
        {

        }

        public void DisconnectTcpHardwareServiceClient(object owner, Action<bool> disconnectTcpHardwareServiceClientCallback)
        {
            // The service turns an exception thrown by the disconnect into false, while a missing
            // client still reports true.
            HardwareService.Instance.DisconnectTcpHardwareService(owner, disconnectTcpHardwareServiceClientCallback);
        }
    }
}
