/*
 * Receives one IncomingLiftRecord per ProcessReceipt call.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler.TCPIP
{
    public interface IHardwareEventHandler
    {
        void ProcessReceipt(IncomingLiftRecord incomingLift);
    }
}
