// Stand-in of the truck's hardware-services box: the message subscription server (015) that answers the app's hardware client (008/009).
using System.Net;
using System.Net.Sockets;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Comms.Subscription;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Envelope;
using Topics = SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1.SubscriptionTopics;

namespace GarvoTra.HardwareServices.StandIn
{
    // Subscriptions and requests come wrapped in the BasicAuth messages the 009 client sends; each must carry the
    // user and password the box was started with.
    public class HardwareServicesServer : MessageSubscriptionServer<BasicAuthCommsMessage<SubscribeMessage>, BasicAuthCommsMessage<UnsubscribeMessage>>
    {
        private readonly TcpListener listener;
        private readonly string username;
        private readonly string password;
        private readonly Guid installationGuid = Guid.NewGuid();
        private readonly List<ILiftRecord> lifts = new List<ILiftRecord>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private readonly object recordsLock = new object();
        private string stoplistVersion;

        public HardwareServicesServer(int port, string username, string password, IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory)
            : base(messageCentre, envelopeFactory)
        {
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.username = username;
            this.password = password;
            this.Receipt += this.OnRequest;
            this.Subscribed += (s, e) => Console.WriteLine($"subscribed {e.Channel.Name} to {e.SubscriptionTopic}");
            this.ClientDisconnected += (s, e) => Console.WriteLine($"disconnected {e.Channel.Name}");
        }

        protected override void StartAcceptingConnections()
        {
            this.listener.Start();
            this.AcceptNext();
        }

        protected override void StopAcceptingConnections()
        {
            this.listener.Stop();
        }

        private void AcceptNext()
        {
            this.listener.BeginAcceptTcpClient(ar =>
            {
                TcpClient client;
                try
                {
                    client = this.listener.EndAcceptTcpClient(ar);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                this.AcceptNext();
                var name = client.Client.RemoteEndPoint.ToString();
                Console.WriteLine($"connected {name}");
                var stream = client.GetStream();
                this.AcceptConnection(name, stream, stream);
            }, null);
        }

        protected override Subscription GetSubscriptionFromSubscribeMessage(BasicAuthCommsMessage<SubscribeMessage> subscribeMessage, IMessageChannel channel, Type envelopeType)
        {
            this.Authorise(subscribeMessage, channel);
            return new Subscription(((SubscribeMessage)subscribeMessage.Message).Topic, channel, envelopeType);
        }

        protected override Subscription GetSubscriptionFromUnsubscribeMessage(BasicAuthCommsMessage<UnsubscribeMessage> unsubscribeMessage, IMessageChannel channel, Type envelopeType)
        {
            this.Authorise(unsubscribeMessage, channel);
            return new Subscription(((UnsubscribeMessage)unsubscribeMessage.Message).Topic, channel, envelopeType);
        }

        // A message with other credentials is refused: the exception aborts its transaction, which closes the channel.
        private void Authorise(BasicAuthMessage message, IMessageChannel channel)
        {
            if (!message.GetAuthorizationValues(out var user, out var pass) || user != this.username || pass != this.password)
            {
                Console.WriteLine($"refused {message.Message?.GetType().Name} from {channel.Name}: user '{user}' not accepted");
                throw new UnauthorizedAccessException("Credentials not accepted");
            }
        }

        private void OnRequest(object sender, MessageReceiptEventArgs e)
        {
            if (!(e.Receipt.Message is BasicAuthMessage request))
                return;

            this.Authorise(request, e.Receipt.Channel);
            Console.WriteLine($"request {request.Message.GetType().Name} from {e.Receipt.Channel.Name}");

            IMessage response = null;
            switch (request.Message)
            {
                case AcknowledgeReceiptRequestMessage acknowledge:
                    Console.WriteLine($"acknowledged {acknowledge.IType} {string.Join(" ", acknowledge.ExportReferences ?? new string[0])}");
                    response = new AcknowledgeReceiptResponseMessage { RequestId = acknowledge.RequestId };
                    break;
                case SetHardwareConfigurationSettingsRequestMessage configuration:
                    lock (this.recordsLock)
                    {
                        foreach (var setting in configuration.Settings)
                        {
                            this.settings[setting.Key] = setting.Value;
                            Console.WriteLine($"setting {setting.Key} = {setting.Value}");
                        }
                    }
                    response = new SetHardwareConfigurationSettingsResponseMessage { RequestId = configuration.RequestId };
                    break;
                case CalvariaCommandRequestMessage command:
                    Console.WriteLine($"calvaria command {command.Name} cycle {command.CycleId} values {command.Values}");
                    response = new CalvariaCommandResponseMessage { Name = command.Name, RequestId = command.RequestId };
                    break;
                case StoplistUpdateRequestMessage stoplist:
                    Console.WriteLine($"stoplist {stoplist.ListId} from device {stoplist.DeviceId}: {stoplist.FileData?.Length ?? 0} characters, crc {stoplist.Crc}");
                    lock (this.recordsLock)
                        this.stoplistVersion = stoplist.ListId.ToString();
                    var update = new StoplistUpdate
                    {
                        IType = nameof(IStoplistUpdate),
                        ExportReference = Guid.NewGuid().ToString(),
                        ListId = stoplist.ListId,
                        FileData = stoplist.FileData,
                        Status = "Stored",
                        Date = DateTime.Now,
                    };
                    response = new StoplistUpdateResponseMessage { ListId = update.ListId, FileData = update.FileData, Status = update.Status, Date = update.Date, RequestId = stoplist.RequestId };
                    Task.Run(() => this.Publish(Topics.IStoplistUpdate.Updates, new PublishedRecordMessage<IStoplistUpdate> { Record = update }));
                    break;
                case GetLiftsRequestMessage getLifts:
                    lock (this.recordsLock)
                        response = new GetLiftsResponseMessage
                        {
                            Results = this.lifts.Where(l => getLifts.MinTimestamp == null || l.HardwareServicesImportTimestamp >= getLifts.MinTimestamp).Take(getLifts.Limit).ToArray(),
                            RequestId = getLifts.RequestId,
                        };
                    break;
                case GenerateTestLiftMessage:
                    this.PublishLift(null, 0, null, null);
                    break;
            }

            if (response != null)
                this.MessageCentre.Send(e.Receipt.EnvelopeType, e.Receipt.Channel.Name, response);
        }

        public void PublishLift(string tag, double weight, double? latitude, double? longitude)
        {
            var now = DateTime.Now;
            var lift = new IncomingLiftRecord
            {
                IType = nameof(ILiftRecord),
                ExportReference = Guid.NewGuid().ToString(),
                Tag = tag,
                GrossWeight = weight,
                NetWeight = weight,
                InstrumentTimeStamp = now,
                HardwareServicesImportTimestamp = now,
                Latitude = latitude ?? 0,
                Longitude = longitude ?? 0,
                GpsTimestamp = latitude == null ? default : now,
                IsCollected = true,
            };
            lock (this.recordsLock)
            {
                this.lifts.Add(lift);
                lift.CollectionOrder = this.lifts.Count;
            }

            Console.WriteLine($"lift {lift.ExportReference} tag {tag} weight {weight}");
            this.Publish(Topics.ILiftRecord.New, new PublishedRecordMessage<ILiftRecord> { Record = lift });
        }

        public void PublishStatus(bool runningOk, string text)
        {
            var status = new IncomingStatusUpdate
            {
                IType = nameof(IStatus),
                ExportReference = Guid.NewGuid().ToString(),
                Timestamp = DateTime.Now,
                InstallationGuid = this.installationGuid,
            };
            lock (this.recordsLock)
                status.HardwareStatus = new HardwareStatus { IType = nameof(IHardwareStatus), RunningOk = runningOk, Text = text, StoplistVersion = this.stoplistVersion, Solutions = new ISolutionStatus[0] };

            Console.WriteLine($"status {status.ExportReference} running ok {runningOk}");
            this.Publish(Topics.IStatus.Updates, new PublishedRecordMessage<IStatus> { Record = status });
        }
    }
}
