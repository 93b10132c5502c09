/*
 * Asks an agent to build a TCP hardware services client and delivers the result in two stages.
 * ExecuteRequest starts the agent call with an inner callback that stores the client in
 * hardwareServiceClient and then calls OnRequestExecuted. CompleteRequest passes that stored field
 * to the caller's callback, and the field is the only state linking the two stages.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
    public class InitialiseTcpHardwareServiceClientRequest : Request<IInitialiseTcpHardwareServiceClientRequestAgent>
    {
        private readonly string serverName;

        private readonly string userName;

        private readonly string password;

        private readonly Action<HardwareServicesClient> initialiseTcpHardwareServiceRequestCallback;

        private HardwareServicesClient hardwareServiceClient;

        public InitialiseTcpHardwareServiceClientRequest(IBroadcastController broadcastController,
                                                            IController owner,
                                                            string serverName,
                                                            string userName,
                                                            string password,
                                                            Action<HardwareServicesClient> initialiseTcpHardwareServiceRequestCallback)
            : base(broadcastController, owner)
        {
            this.serverName = serverName;
            this.userName = userName;
            this.password = password;
            this.initialiseTcpHardwareServiceRequestCallback = initialiseTcpHardwareServiceRequestCallback;

            // Checked after the fields are assigned, so a missing callback fails construction with
            // InitialisationException instead of failing later inside CompleteRequest.
            if (this.initialiseTcpHardwareServiceRequestCallback == null)
            {
                throw new InitialisationException("initialiseTcpHardwareServiceRequestCallback must not be null.");
            }
        }

        public override void ExecuteRequest(IInitialiseTcpHardwareServiceClientRequestAgent agent)
        {
            try
            {
                // The client is stored first, so the field is already set when OnRequestExecuted
                // runs.
                Action<HardwareServicesClient> onComplete = (client) =>
                {
                    hardwareServiceClient = client;
                    OnRequestExecuted();
                };

                agent.InitialiseTcpHardwareServiceClient(OwningView, serverName, userName, password, onComplete);
            }
            catch (Exception e)
            {
                // Exceptions raised while starting the agent call are rewrapped with a fixed
                // message, and the original is kept as the inner exception.
                throw new Exception("Could not initialise hardware services.", e);
            }
        }

        public override void CompleteRequest()
        {
            initialiseTcpHardwareServiceRequestCallback(hardwareServiceClient);
        }
    }
}
