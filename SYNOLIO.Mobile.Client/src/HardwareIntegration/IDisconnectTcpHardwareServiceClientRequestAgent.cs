/*
 * Request agent that disconnects the TCP hardware-service client for an owner, then reports the
 * outcome to a bool callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public interface IDisconnectTcpHardwareServiceClientRequestAgent : IRequestAgent<DisconnectTcpHardwareServiceClientRequest>
    {
        void DisconnectTcpHardwareServiceClient(object owner, System.Action<bool> disconnectTcpHardwareServiceClientCallback);
    }
}
