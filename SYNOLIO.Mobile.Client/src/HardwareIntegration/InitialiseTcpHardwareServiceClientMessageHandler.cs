/*
 * Turns each received message into an InitialiseTcpHardwareServiceClientRequest and places it with
 * the request manager for an IInitialiseTcpHardwareServiceClientRequestAgent. The inherited
 * BroadcastController is passed on as the request's broadcast controller, and a null callback in
 * the message makes the request constructor throw inside this handler.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public class InitialiseTcpHardwareServiceClientMessageHandler: BroadcastMessageHandler<InitialiseTcpHardwareServiceClientMessage>
    {
        private readonly IRequestManager requestManager;

        public InitialiseTcpHardwareServiceClientMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }

        public override void HandleBroadcastMessage(InitialiseTcpHardwareServiceClientMessage message)
        {
            requestManager.PlaceRequest<IInitialiseTcpHardwareServiceClientRequestAgent>(new InitialiseTcpHardwareServiceClientRequest(BroadcastController, message.Owner, message.ServerName, message.UserName, message.Password, message.HardwareServicesClientInitialised));
        }
    }
}
