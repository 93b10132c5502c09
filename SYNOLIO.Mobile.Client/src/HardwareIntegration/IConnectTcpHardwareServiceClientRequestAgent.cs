/*
 * Request agent that connects the TCP hardware-service client for an owner, then reports the
 * outcome to a bool callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public interface IConnectTcpHardwareServiceClientRequestAgent : IRequestAgent<ConnectTcpHardwareServiceClientRequest>
    {
        void ConnectTcpHardwareServiceClient(object owner, System.Action<bool> connectTcpHardwareServiceClientCallback);
    }
}
