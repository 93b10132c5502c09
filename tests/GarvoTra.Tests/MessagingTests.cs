/*
 * Exercises message channels, send transactions, subscription servers and the hardware-services
 * client over memory streams and loopback TCP. Sending channels write envelopes into a
 * MemoryStream, and receiving channels read them back: whole, split into chunks, or through a
 * socket closed without the end-of-transmission byte. Small fakes cover timing: a channel whose
 * Received subscription blocks, a box that publishes during a request, and a listener that never
 * answers. Every asynchronous wait is bounded by Timeout, so a missing event fails the test
 * instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GarvoTra.HardwareServices.StandIn;
using Newtonsoft.Json;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.Droid.v1;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Comms.Subscription;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Envelope;
using SYNOLIO.Portable.Message.Transaction;
using Xunit;
using HardwareSubscription = SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1.Subscription;

namespace GarvoTra.Tests
{
    public class MessagingTests
    {
        /// <summary>
        /// A small message whose RouteId shows that a round trip kept its content.
        /// </summary>
        public class RouteChanged : Message { public int RouteId { get; set; } }

        /// <summary>
        /// Listens on a loopback port the OS picks (port 0); Port is valid only after the listener
        /// has started.
        /// </summary>
        class TcpSubscriptionServer : DefaultMessageSubscriptionServer
        {
            readonly TcpListener listener = new(IPAddress.Loopback, 0);
            public TcpSubscriptionServer(IMessageCentre centre) : base(centre, new DefaultEnvelopeFactory()) { }
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            protected override void StartAcceptingConnections()
            {
                listener.Start();
                // The accept is not re-armed, so one client connection is taken; its network
                // stream serves as both input and output of the connection.
                listener.BeginAcceptTcpClient(ar => { var stream = listener.EndAcceptTcpClient(ar).GetStream(); AcceptConnection("client", stream, stream); }, null);
            }

            protected override void StopAcceptingConnections() => listener.Stop();
        }

        // A channel whose Received subscription only goes through once Gate is set.
        class SlowToListenChannel : IMessageChannel
        {
            /// <summary>
            /// Gate holds any Received subscription; Detached completes on the first Received
            /// unsubscription.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new();
            public readonly TaskCompletionSource Detached = new();
            /// <summary>
            /// The handler is never stored: add just blocks its caller until Gate is set, and
            /// remove signals Detached.
            /// </summary>
            public event EventHandler<MessageReceiptEventArgs> Received { add => Gate.Wait(); remove => Detached.TrySetResult(); }
            public event EventHandler<MessageChannelFaultEventArgs> Faulted { add { } remove { } }
            public event EventHandler<MessageChannelEventArgs> Opened { add { } remove { } }
            public event EventHandler<MessageChannelEventArgs> Closed { add { } remove { } }
            public string Name => "slow";
            public bool IsOpen => true;
            public void Open() { }
            public void Close() { }
            public void Dispose() { }
            public void Send<TEnvelope>(IMessage message) where TEnvelope : IEnvelope { }
        }

        // Hands out one chunk per read; once a chunk is used up a byte read finds nothing waiting.
        class ChunkedStream(params byte[][] chunks) : Stream
        {
            /// <summary>
            /// current starts empty, so the first Read dequeues the first chunk.
            /// </summary>
            readonly Queue<byte[]> chunks = new(chunks);
            byte[] current = [];
            int at;
            /// <summary>
            /// Reads only what is left of the current chunk and gives -1 at its end, even while
            /// later chunks are queued.
            /// </summary>
            public override int ReadByte() => at < current.Length ? current[at++] : -1;
            /// <summary>
            /// One byte per call. With chunks of 10 bytes and the rest, reads 1 to 10 drain the
            /// first chunk, and the 11th read dequeues the second. 0 is returned only once every
            /// chunk is used up.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (at == current.Length)
                {
                    if (chunks.Count == 0) return 0;
                    (current, at) = (chunks.Dequeue(), 0);
                }
                buffer[offset] = current[at++];
                return 1;
            }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>
        /// Bounds each awaited event and the message transactions of the centres created below.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// A new centre per call, so a server and client in one test do not share one.
        /// </summary>
        static MessageCentre Centre() => new(new DefaultMessageTransactionFactory(Timeout));

        // A hardware-services box on a free loopback port, with the device's user and password.
        static HardwareServicesServer Box(MessageCentre centre, out int port)
        {
            // Binding port 0 and stopping again yields a port that was free a moment ago, for the
            // box to bind.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The settings factory copies only Binder, ContractResolver and TypeNameHandling from
            // the settings it is given. The user and password match those the clients below
            // connect with.
            return new HardwareServicesServer(port, "user@hws.local", "pass", centre, new HardwareServicesEnvelopeFactory(
                s => new JsonSerializerSettings { Binder = s.Binder, ContractResolver = s.ContractResolver, TypeNameHandling = s.TypeNameHandling }, new Dictionary<Type, Type>()));
        }

        [Fact]
        public async Task EnvelopeIsReadBackAndEndOfTransmissionClosesTheChannel()
        {
            var wire = new MemoryStream();
            // Stream.Null as input: this channel only writes into wire.
            var sender = new MessageChannel("out", new DefaultEnvelopeFactory(), Stream.Null, wire);
            sender.Open();
            sender.Send<JsonEnvelope>(new RouteChanged { RouteId = 7 });
            sender.Close();
            // Closing the channel appends the end-of-transmission byte as the last byte on the
            // wire.
            Assert.Equal(MessageChannel.EndOfTransmissionByte, wire.ToArray()[^1]);

            // The receiver reads the same bytes, envelope followed by end-of-transmission, so it
            // must raise Received and then Closed.
            var receiver = new MessageChannel("in", new DefaultEnvelopeFactory(), new MemoryStream(wire.ToArray()));
            var received = new TaskCompletionSource<IMessage>();
            var closed = new TaskCompletionSource();
            receiver.Received += (s, e) => received.TrySetResult(e.Receipt.Message);
            receiver.Closed += (s, e) => closed.TrySetResult();
            receiver.Open();

            Assert.Equal(7, ((RouteChanged)await received.Task.WaitAsync(Timeout)).RouteId);
            await closed.Task.WaitAsync(Timeout);
        }

        [Fact]
        public async Task EnvelopeArrivingInTwoChunksIsReadBackWhole()
        {
            var wire = new MemoryStream();
            var sender = new MessageChannel("out", new DefaultEnvelopeFactory(), Stream.Null, wire);
            sender.Open();
            sender.Send<JsonEnvelope>(new RouteChanged { RouteId = 7 });
            // No Close here, so the bytes hold the envelope without an end-of-transmission byte.
            // bytes[..10] and bytes[10..] split it after its 10th byte.
            var bytes = wire.ToArray();

            var receiver = new MessageChannel("in", new DefaultEnvelopeFactory(), new ChunkedStream(bytes[..10], bytes[10..]));
            var received = new TaskCompletionSource<IMessage>();
            receiver.Received += (s, e) => received.TrySetResult(e.Receipt.Message);
            receiver.Open();

            Assert.Equal(7, ((RouteChanged)await received.Task.WaitAsync(Timeout)).RouteId);
        }

        [Fact]
        public async Task StreamEndingWithoutEndOfTransmissionFaultsTheChannel()
        {
            var wire = new MemoryStream();
            var sender = new MessageChannel("out", new DefaultEnvelopeFactory(), Stream.Null, wire);
            sender.Open();
            sender.Send<JsonEnvelope>(new RouteChanged { RouteId = 7 });

            // The remote host sends and closes after the channel is open.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var remote = new TcpClient();
            remote.Connect((IPEndPoint)listener.LocalEndpoint);
            // The receiver reads the server side of the socket; its stream ends when the remote
            // closes.
            var receiver = new MessageChannel("in", new DefaultEnvelopeFactory(), listener.AcceptTcpClient().GetStream());
            var faulted = new TaskCompletionSource();
            receiver.Faulted += (s, e) => faulted.TrySetResult();
            receiver.Open();
            // Written only after Open, so the bytes and the close reach a read that is already
            // running; the channel must then raise Faulted.
            remote.GetStream().Write(wire.ToArray());
            remote.Close();

            await faulted.Task.WaitAsync(Timeout);
            listener.Stop();
        }

        [Fact]
        public async Task AckListenerThatStartsAfterTheSendGaveUpIsStillDetached()
        {
            var channel = new SlowToListenChannel();
            // The ack wait is 200 ms. The channel's Received add blocks on Gate, so no
            // acknowledgement can be seen, and Process must throw
            // MessageTransactionAbortException.
            var transaction = new DefaultSendMessageTransaction<JsonEnvelope>(new RouteChanged(), channel, TimeSpan.FromMilliseconds(200), null, (s, e) => { }, null);
            Assert.Throws<MessageTransactionAbortException>(() => transaction.Process());

            // Releasing Gate lets the pending add finish after the send has given up; Detached
            // then shows the late listener was removed again.
            channel.Gate.Set();
            await channel.Detached.Task.WaitAsync(Timeout);
        }

        [Fact]
        public async Task HardwareHeartbeatSubscriptionGoesToTheHeartbeatTopic()
        {
            // The box starts before the client connects, and the test waits for Connected before
            // subscribing.
            var box = Box(Centre(), out var port);
            var topic = new TaskCompletionSource<string>();
            box.Subscribed += (s, e) => topic.TrySetResult(e.SubscriptionTopic);
            box.Start();
            var client = new DroidTcpHardwareServicesClient(new Dictionary<Type, Type>(), "127.0.0.1", "user@hws.local", "pass", port);
            var connected = new TaskCompletionSource();
            client.Connected += (s, e) => connected.TrySetResult();
            client.Connect();
            await connected.Task.WaitAsync(Timeout);

            client.Subscribe(HardwareSubscription.HeartbeatEvents, Timeout);

            Assert.Equal("HeartbeatEvents.New", await topic.Task.WaitAsync(Timeout));
            client.Disconnect();
            box.Stop();
        }

        [Fact]
        public async Task LiftPublishedWhileARequestIsPendingReachesSubscribersOnce()
        {
            HardwareServicesServer box = null;
            var centre = Centre();
            // The box publishes a lift while it is still working on the request.
            centre.Receipt += (s, e) => { if (e.Receipt.Message is BasicAuthMessage { Message: GetLiftsRequestMessage }) { Task.Run(() => box.PublishLift("TAG1", 10, null, null)); Thread.Sleep(1000); } };
            // box is assigned after the Receipt handler is added; the handler reads it only when a
            // request arrives, after Start. The handler publishes a lift and sleeps 1 s, so the
            // lift goes out while the GetLifts request is still pending.
            box = Box(centre, out var port);
            box.Start();
            // Maps ILiftRecord to IncomingLiftRecord for the records the box publishes.
            var client = new DroidTcpHardwareServicesClient(new Dictionary<Type, Type> { { typeof(ILiftRecord), typeof(IncomingLiftRecord) } }, "127.0.0.1", "user@hws.local", "pass", port);
            var published = 0;
            // Interlocked because RecordPublished can be raised on another thread than the test's.
            client.RecordPublished += (s, e) => Interlocked.Increment(ref published);
            client.Connect();
            client.Subscribe(HardwareSubscription.NewLifts, Timeout);

            client.GetLifts(10, null, Timeout);
            // Waits 1 s so that a second delivery of the same lift would have time to arrive
            // before counting.
            await Task.Delay(1000);

            Assert.Equal(1, published);
            client.Disconnect();
            box.Stop();
        }

        [Fact]
        public void SendSubscribeAndUnsubscribeThatAreNotConfirmedThrow()
        {
            // The box takes each connection but never answers; each call gets a client of its own, as a call that
            // is not confirmed ends its connection.
            var box = new TcpListener(IPAddress.Loopback, 0);
            box.Start();
            // The same 1 s is given to the client and to each call, so unanswered calls end
            // quickly.
            var wait = TimeSpan.FromSeconds(1);
            var clients = new List<DroidTcpHardwareServicesClient>();
            DroidTcpHardwareServicesClient Connected()
            {
                // Each client connects to the listener, which completes connections but never
                // sends.
                var client = new DroidTcpHardwareServicesClient(new Dictionary<Type, Type>(), "127.0.0.1", "user@hws.local", "pass", ((IPEndPoint)box.LocalEndpoint).Port, null, wait);
                clients.Add(client);
                client.Connect();
                return client;
            }

            // Subscribe and Unsubscribe must throw TimeoutException; the test-lift request must
            // throw, of any exception type.
            Assert.Throws<TimeoutException>(() => Connected().Subscribe(HardwareSubscription.NewLifts, wait));
            Assert.Throws<TimeoutException>(() => Connected().Unsubscribe(HardwareSubscription.NewLifts, wait));
            Assert.ThrowsAny<Exception>(() => Connected().GenerateTestLift(wait));
            clients.ForEach(c => c.Disconnect());
            box.Stop();
        }

        [Fact]
        public async Task SubscriberReceivesWhatTheServerPublishesToItsTopic()
        {
            // Server and client each get their own centre.
            var server = new TcpSubscriptionServer(Centre());
            server.Start();
            var client = new TcpMessageSubscriptionClient("127.0.0.1", server.Port, Centre(), new DefaultEnvelopeFactory());
            var subscribed = new TaskCompletionSource();
            var published = new TaskCompletionSource<IMessage>();
            client.Receipt += (s, e) => published.TrySetResult(e.Receipt.Message);
            client.Connect();

            // Publishing waits for the subscription to be confirmed, so the server already has the
            // topic subscriber when it sends.
            client.Subscribe<JsonEnvelope>("routes", (s, e) => subscribed.TrySetResult());
            await subscribed.Task.WaitAsync(Timeout);
            server.Publish("routes", new RouteChanged { RouteId = 9 });

            // The client raises Receipt with the message published to "routes".
            Assert.Equal(9, ((RouteChanged)await published.Task.WaitAsync(Timeout)).RouteId);
            client.Disconnect();
            server.Stop();
        }
    }
}
