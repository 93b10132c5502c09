/*
 * Builds a hardware-services client that talks over TCP. The constructor fixes the connection
 * settings, registers any caller-supplied message handlers, and assembles a message centre from
 * the handler factory, a validator and a transaction factory. It then hands the base class a
 * basic-auth subscription client as its messenger. That client's envelope factory receives the
 * interface-to-class type map and a conversion from the settings interface to Newtonsoft settings.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Envelope;
using SYNOLIO.Portable.Message.Transaction;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.Droid.v1
{
    public class DroidTcpHardwareServicesClient
        : HardwareServicesClient
    {
        public string ServerName { get; private set; }
        public int ServerPort { get; private set; }
        public TimeSpan? AutoReconnectDelay { get; private set; }
        public TimeSpan MessageTransactionTimeout { get; private set; }

        public DroidTcpHardwareServicesClient(
            Dictionary<Type, Type> interfaceToClassModelTypeMap,
            string serverName,
            string username,
            string password,
            int port = 65200,
            Dictionary<Type, IMessageHandler> messageTypeHandlers = null,
            TimeSpan? messageTransactionTimeout = null)
        : base(username, password)
        {
            this.ServerName = serverName;
            this.ServerPort = port;
            // The reconnect delay is fixed at 2 seconds and cannot be set by a caller; the port
            // defaults to 65200 when none is passed.
            this.AutoReconnectDelay = TimeSpan.FromSeconds(2);
            // With no timeout passed, transactions time out after 10 seconds, and the property
            // exposes that same effective value.
            this.MessageTransactionTimeout = messageTransactionTimeout ?? TimeSpan.FromSeconds(10);

            var factory = new MessageHandlerFactory();
            // A null handler dictionary leaves the factory with no registrations. Duplicate keys
            // cannot reach RegisterHandler, because the entries come from a dictionary.
            if (messageTypeHandlers != null)
                foreach (var kvp in messageTypeHandlers)
                    factory.RegisterHandler(kvp.Key, kvp.Value);

            var messageCentre = new MessageCentre(
                factory,
                new MessageValidator(),
                new DefaultMessageTransactionFactory(this.MessageTransactionTimeout));
            
            // Only Binder, ContractResolver and TypeNameHandling are copied across; every other
            // Newtonsoft setting keeps its default value.
            Func<INewtonsoftJsonSerializerSettings,JsonSerializerSettings> settingsconversion = (settings) => new JsonSerializerSettings
            {
                Binder = settings.Binder,
                ContractResolver = settings.ContractResolver,
                TypeNameHandling = settings.TypeNameHandling
            };

            // This matches the eight-parameter constructor, so the 2-second reconnect delay comes
            // before a fixed 30-second keep-alive interval.
            this.SetMessenger(new BasicAuthTcpMessageSubscriptionClient(
                ServerName,
                username,
                password,
                ServerPort,
                this.AutoReconnectDelay,
                TimeSpan.FromSeconds(30),
                messageCentre,
                new HardwareServicesEnvelopeFactory(settingsconversion, interfaceToClassModelTypeMap)));
        }
    }
}
