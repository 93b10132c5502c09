/*
 * Provides a TCP subscription client whose subscribe and unsubscribe requests carry the username
 * and password given at construction. The three constructors differ only in which reconnect and
 * keep-alive settings they pass to the base class, and each stores the same two credentials. The
 * two overrides replace the base hooks that build the outgoing message for a topic. Each wraps the
 * request in a basic-auth comms message, attaches the stored credentials and sets both versions to
 * null.
 */
using System;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Comms;
using SYNOLIO.Portable.Message.Comms.Subscription;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.Droid.v1
{
    public class BasicAuthTcpMessageSubscriptionClient
    : TcpMessageSubscriptionClient
    {
        /// <summary>
        /// Credentials are stored exactly as given, with no null or empty check, and are reused
        /// unchanged for every subscribe and unsubscribe message this client builds.
        /// </summary>
        private string username;
        private string password;

        public BasicAuthTcpMessageSubscriptionClient(
            string serverName,
            string username,
            string password,
            int serverPort,
            IMessageCentre messageCentre,
            IEnvelopeFactory envelopeFactory)
        : base(serverName, serverPort, messageCentre, envelopeFactory)
        {
            this.username = username;
            this.password = password;
        }

        public BasicAuthTcpMessageSubscriptionClient(
            string serverName,
            string username,
            string password,
            int serverPort,
            TimeSpan? autoReconnectPeriod,
            IMessageCentre messageCentre,
            IEnvelopeFactory envelopeFactory)
        : base(serverName, serverPort, autoReconnectPeriod, messageCentre, envelopeFactory)
        {
            this.username = username;
            this.password = password;
        }

        public BasicAuthTcpMessageSubscriptionClient(
            string serverName,
            string username,
            string password,
            int serverPort,
            TimeSpan? autoReconnectPeriod,
            TimeSpan? keepAliveInterval,
            IMessageCentre messageCentre,
            IEnvelopeFactory envelopeFactory)
        : base(serverName, serverPort, autoReconnectPeriod, keepAliveInterval, messageCentre, envelopeFactory)
        {
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// A new message object is created on each call, so no message instance is shared between
        /// topics or between repeated subscriptions.
        /// </summary>
        protected override ICommsMessage CreateSubscribeMessage(string topic)
        {
            var message = new BasicAuthCommsMessage<SubscribeMessage>(new SubscribeMessage(topic));
            message.SetAuthorization(this.username, this.password);
            message.SetVersions(null, null);
            return message;
        }

        /// <summary>
        /// Mirrors CreateSubscribeMessage with an UnsubscribeMessage in place of the
        /// SubscribeMessage, using the same credentials and null versions.
        /// </summary>
        protected override ICommsMessage CreateUnsubscribeMessage(string topic)
        {
            var message = new BasicAuthCommsMessage<UnsubscribeMessage>(new UnsubscribeMessage(topic));
            message.SetAuthorization(this.username, this.password);
            message.SetVersions(null, null);
            return message;
        }
    }
}
