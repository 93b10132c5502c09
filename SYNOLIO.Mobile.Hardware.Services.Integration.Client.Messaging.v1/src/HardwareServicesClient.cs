/*
 * Exposes hardware-service operations as typed messages sent through the inherited
 * BasicAuthMessagingClient. Each public method except Submit first calls EnsureClientReady. It
 * then builds a request message and passes it either to SubmitRequest, which yields a typed
 * response, or to Send, which returns nothing. Wait arguments go to the base calls unchanged. The
 * exceptions are Subscribe and Unsubscribe: they turn a Subscription value into a topic string
 * through GetSubscriptionTopic and fall back to MessageConfirmationTimeout when no wait is given.
 */
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Portable.Message.Envelope;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    public class HardwareServicesClient : BasicAuthMessagingClient<DefaultEnvelope>
    {
        /// <summary>
        /// Set to 30 seconds by the constructor; in this class it is read only by Subscribe and
        /// Unsubscribe, as the wait used when the caller passes null.
        /// </summary>
        public TimeSpan? MessageConfirmationTimeout { get; set; }

    	public HardwareServicesClient(string username, string password) : base(username, password)
        {
            MessageConfirmationTimeout = TimeSpan.FromSeconds(30);
        }

        public ILiftRecord[] GetLifts(int limit, DateTime? minTimestamp = null, TimeSpan? waitForConfirmation = null)
        {
            EnsureClientReady();

            var request = new GetLiftsRequestMessage() { Limit = limit, MinTimestamp = minTimestamp };
            var response = SubmitRequest<GetLiftsRequestMessage, GetLiftsResponseMessage>(request, waitForConfirmation);

            // A null response gives null rather than an empty array, so callers must check for
            // both.
            return response?.Results;
        }

        public void GenerateTestLift(TimeSpan? waitForConfirmation = null)
        {
            EnsureClientReady();

            var request = new GenerateTestLiftMessage();
            Send(request, waitForConfirmation);
        }

        /// <summary>
        /// Acknowledges by explicit type string and export references; the overload taking
        /// IOutboundRecord[] builds the same request message from the records instead.
        /// </summary>
        public AcknowledgeReceiptResponseMessage AcknowledgeRecords(string iType, string[] exportReferences, TimeSpan? waitForResponse = null)
        {
            EnsureClientReady();

            var acknowledgeRecords = new AcknowledgeReceiptRequestMessage()
            {
                IType = iType,
                ExportReferences = exportReferences
            };

            return SubmitRequest<AcknowledgeReceiptRequestMessage, AcknowledgeReceiptResponseMessage>(acknowledgeRecords, waitForResponse);
        }

        public SetHardwareConfigurationSettingsResponseMessage SetHardwareConfiguration(IDictionary<string, string> settings, TimeSpan? waitForResponse = null)
        {
            EnsureClientReady();

            // Copying into a new Dictionary keeps later changes to the caller's dictionary out of
            // the request; a null settings argument makes the Dictionary constructor throw
            // ArgumentNullException.
            var request = new SetHardwareConfigurationSettingsRequestMessage()
            {
                Settings = new Dictionary<string, string>(settings)
            };

            return SubmitRequest<SetHardwareConfigurationSettingsRequestMessage, SetHardwareConfigurationSettingsResponseMessage>(request, waitForResponse);
        }

        public AcknowledgeReceiptResponseMessage AcknowledgeRecords(IOutboundRecord[] records, TimeSpan? waitForResponse = null)
        {
            EnsureClientReady();

            var acknowledgeRecords = AcknowledgeReceiptRequestMessage.FromRecords(records);
            return SubmitRequest<AcknowledgeReceiptRequestMessage, AcknowledgeReceiptResponseMessage>(acknowledgeRecords, waitForResponse);
        }

        [Obsolete]
        public void AcknowledgeLifts(string[] exportReferences, TimeSpan? waitForDeliveryConfirmation = null)
        {
            EnsureClientReady();

            var acknowledgeLifts = new AcknowledgeLiftsRequestMessage()
            {
                ExportReferences = exportReferences
            };

            // No response message is returned to the caller, unlike AcknowledgeRecords.
            Send(acknowledgeLifts, waitForDeliveryConfirmation);
        }

        public void Subscribe(Subscription subscription, TimeSpan? waitForConfirmation = null)
        {
            EnsureClientReady();

            var topic = GetSubscriptionTopic(subscription);
            base.Subscribe(topic, waitForConfirmation ?? MessageConfirmationTimeout);
        }

        public void Unsubscribe(Subscription subscription, TimeSpan? waitForConfirmation = null)
        {
            EnsureClientReady();

            var topic = GetSubscriptionTopic(subscription);
            base.Unsubscribe(topic, waitForConfirmation ?? MessageConfirmationTimeout);
        }

        public void Submit(IInboundRecord record, TimeSpan? waitForDeliveryConfirmation = null)
        {
            // The message type is closed over the record's runtime type, so a record whose class
            // is X is wrapped in ImportRecordMessage<X>; the cast to the non-generic
            // ImportRecordMessage lets Record be set without knowing that type at compile time. A
            // null record throws at GetType.
            var message = (ImportRecordMessage)Activator.CreateInstance(typeof(ImportRecordMessage<>).MakeGenericType(record.GetType()));
            message.Record = record;

            Send(message, waitForDeliveryConfirmation);
        }

        public bool CalvariaCommand(string name, int cycleId, string orderId, TimeSpan? waitForConfirmation = null)
        {
            EnsureClientReady();

            var command = new CalvariaCommandRequestMessage()
            {
                Name = name,
                CycleId = cycleId,
                Values = orderId.ToString()
            };

            var response = SubmitRequest<CalvariaCommandRequestMessage, CalvariaCommandResponseMessage>(command, waitForConfirmation);
            // Only the presence of a response is reported: any non-null response gives true,
            // whatever it contains, and a null one gives false.
            return (response != null);
        }

        public StoplistUpdateResponseMessage StoplistUpdateCommand(string fileData, System.Guid listId, int crc, int cycleId, TimeSpan? waitForConfirmation = null, string deviceId = "")
        {
            EnsureClientReady();

            var command = new StoplistUpdateRequestMessage()
            {
                FileData = fileData,
                ListId = listId,
                Crc = crc,
                DeviceId = deviceId
            };

            return SubmitRequest<StoplistUpdateRequestMessage, StoplistUpdateResponseMessage>(command, waitForConfirmation);
        }

        /// <summary>
        /// Alias members of Subscription share their targets' numeric values, so IncomingLiftRecord
        /// yields "ILiftRecord.New" just as NewLifts does; any value outside the five named cases
        /// throws NotImplementedException.
        /// </summary>
        private string GetSubscriptionTopic(Subscription subscription)
        {
            switch (subscription)
            {
                case Subscription.NewLifts:
                    return "ILiftRecord.New";
                case Subscription.StatusUpdates:
                    return "IStatus.Updated";
                case Subscription.HardwareTriggeredEvents:
                    return "IHardwareTriggeredEvents.New";
                case Subscription.HeartbeatEvents:
                    return "HeartbeatEvents.New";
                case Subscription.StoplistUpdated:
                    return "IStoplistUpdate.Updated";
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
