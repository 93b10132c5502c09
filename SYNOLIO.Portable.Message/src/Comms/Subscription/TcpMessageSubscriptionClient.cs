/*
 * Connect runs base.Connect under a lock, and the channel it needs comes from
 * CreateMessageChannel. When an attempt fails, the socket is disposed and the one-shot reconnect
 * timer is armed; the timer's callback repeats the attempt without rethrowing. A lost connection
 * arms the same timer through OnDisconnected. Disconnect clears the reconnect flag and stops the
 * timer. That flag is shared with the timer thread, which is why it is volatile.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    // Subscription client over TCP: one connection to serverName:serverPort carries a single
    // message channel. With an auto reconnect period, a failed connect or a lost connection is
    // retried after that period until it succeeds or Disconnect is called.
    public class TcpMessageSubscriptionClient : MessageClient, IMessageSubscriptionClient
    {
        private readonly string _serverName;
        private readonly int _serverPort;
        /// <summary>
        /// Null means no automatic reconnect. Connect then sets the flag to false, so
        /// ScheduleReconnect never reads .Value on a null period.
        /// </summary>
        private readonly TimeSpan? _autoReconnectPeriod;
        private readonly TimeSpan? _keepAliveInterval;
        private readonly IEnvelopeFactory _envelopeFactory;
        private readonly Timer _reconnectTimer;
        private readonly object _connectionLock = new object();
        /// <summary>
        /// Replaced on each channel creation and cleared by KillConnection.
        /// </summary>
        private TcpClient _tcpClient;
        private volatile bool _isReconnectWanted;

        public TcpMessageSubscriptionClient(string serverName, int serverPort, IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory)
            : this(serverName, serverPort, null, null, messageCentre, envelopeFactory)
        {
        }

        public TcpMessageSubscriptionClient(string serverName, int serverPort, TimeSpan? autoReconnectPeriod, IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory)
            : this(serverName, serverPort, autoReconnectPeriod, null, messageCentre, envelopeFactory)
        {
        }

        public TcpMessageSubscriptionClient(string serverName, int serverPort, TimeSpan? autoReconnectPeriod, TimeSpan? keepAliveInterval, IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory)
            : base(messageCentre)
        {
            _serverName = serverName;
            _serverPort = serverPort;
            _autoReconnectPeriod = autoReconnectPeriod;
            _keepAliveInterval = keepAliveInterval;
            _envelopeFactory = envelopeFactory;
            // This constructor leaves the timer idle, so nothing fires until ScheduleReconnect
            // calls Change.
            _reconnectTimer = new Timer(s =>
            {
                // Checked again because a Disconnect can arrive after the timer has already fired.
                if (_isReconnectWanted)
                    ConnectOrScheduleReconnect(false);
            });
        }

        public override void Connect()
        {
            // Set before the first attempt so that a failing first attempt already schedules a
            // retry.
            _isReconnectWanted = _autoReconnectPeriod.HasValue;
            // With rethrow true, the caller of Connect still sees the first failure, even though a
            // retry has been scheduled.
            ConnectOrScheduleReconnect(true);
        }

        public override void Disconnect()
        {
            _isReconnectWanted = false;
            // The flag is cleared first, so any ScheduleReconnect reached during or after
            // base.Disconnect does nothing.
            _reconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
            base.Disconnect();
        }

        public void Subscribe<TEnvelope>(string topic) where TEnvelope : IEnvelope
        {
            Subscribe<TEnvelope>(topic, null);
        }

        // subscriptionConfirmed runs when the server acknowledges the subscribe message, which it
        // does only once the subscription is made.
        public void Subscribe<TEnvelope>(string topic, EventHandler<MessageTransferEventArgs> subscriptionConfirmed) where TEnvelope : IEnvelope
        {
            // The subscribe message takes the normal send path in envelope type TEnvelope, with
            // the confirmation handler attached.
            Send<TEnvelope>(new MessageClientSendArgs(CreateSubscribeMessage(topic), subscriptionConfirmed));
        }

        public void Unsubscribe<TEnvelope>(string topic) where TEnvelope : IEnvelope
        {
            Unsubscribe<TEnvelope>(topic, null);
        }

        public void Unsubscribe<TEnvelope>(string topic, EventHandler<MessageTransferEventArgs> unsubscriptionConfirmed) where TEnvelope : IEnvelope
        {
            Send<TEnvelope>(new MessageClientSendArgs(CreateUnsubscribeMessage(topic), unsubscriptionConfirmed));
        }

        /// <summary>
        /// A subclass can override this to send a different comms message for the same topic.
        /// </summary>
        protected virtual ICommsMessage CreateSubscribeMessage(string topic)
        {
            return new SubscribeMessage(topic);
        }

        protected virtual ICommsMessage CreateUnsubscribeMessage(string topic)
        {
            return new UnsubscribeMessage(topic);
        }

        protected override IMessageChannel CreateMessageChannel()
        {
            Log.Debug("TcpMessageSubscriptionClient: Connecting to '{0}:{1}'.", _serverName, _serverPort);

            _tcpClient = new TcpClient();
            // TcpClient.Connect blocks until the socket is up and throws if it cannot connect.
            _tcpClient.Connect(_serverName, _serverPort);
            var stream = _tcpClient.GetStream();

            // The one network stream serves as both the read and the write stream. The channel is
            // named host:port, for example "server:5000".
            return new MessageChannel(_serverName + ":" + _serverPort, _envelopeFactory, stream, stream, _keepAliveInterval);
        }

        protected override void KillConnection()
        {
            // The field is taken and cleared before disposal, so a second call finds null and does
            // nothing.
            var tcpClient = _tcpClient;
            _tcpClient = null;

            if (tcpClient != null)
                tcpClient.Dispose();
        }

        // A connection lost for any reason other than Disconnect is retried.
        protected override void OnDisconnected(object sender, EventArgs e)
        {
            base.OnDisconnected(sender, e);
            // This does nothing after Disconnect or when no reconnect period was given.
            ScheduleReconnect();
        }

        private void ConnectOrScheduleReconnect(bool rethrow)
        {
            // Serialises the timer's attempts with a caller's Connect, so two connects never run
            // at once.
            lock (_connectionLock)
            {
                try
                {
                    base.Connect();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "TcpMessageSubscriptionClient: Connecting to '" + _serverName + ":" + _serverPort + "' failed.", LogEntryLevel.Warning);
                    // Disposes any half-built socket before the retry creates a new one.
                    KillConnection();
                    ScheduleReconnect();
                    // The timer path passes false because an exception left unhandled on a timer
                    // thread would end the process.
                    if (rethrow)
                        throw;
                }
            }
        }

        private void ScheduleReconnect()
        {
            if (_isReconnectWanted)
                _reconnectTimer.Change(_autoReconnectPeriod.Value, Timeout.InfiniteTimeSpan);
        }
    }
}
