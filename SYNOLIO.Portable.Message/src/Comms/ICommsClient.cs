/*
 * Declares the client side of a message endpoint. A client connects and disconnects, reports its
 * connection and fault state, and sends messages wrapped in a chosen envelope type. The send-args
 * object bundles a message with its delivery callbacks, so one call can carry all of them.
 */
using System;
using SYNOLIO.Portable.Message.Transaction;

namespace SYNOLIO.Portable.Message.Comms
{
    public interface IMessageClientSendArgs
    {
        IMessage Message { get; }
        /// <summary>
        /// These three callbacks have the same types as the callbacks taken by IMessageCentre's
        /// callback Send overloads.
        /// </summary>
        EventHandler<MessageTransferEventArgs> OnDeliveryAcknowledged { get; }
        EventHandler<MessageTransferEventArgs> OnDeliveryComplete { get; }
        EventHandler<MessageTransferFailureEventArgs> OnDeliveryFailed { get; }
    }

    public interface IMessageClient : IMessageEndpoint
    {
        event EventHandler Connected;
        event EventHandler Disconnected;
        event EventHandler<MessageChannelFaultEventArgs> Faulted;

        bool IsConnected { get; }
        bool IsFaulted { get; }
        
        void Connect();
        void Disconnect();
        void Send<TEnvelope>(IMessage message) where TEnvelope : Envelope.IEnvelope;
        void Send<TEnvelope>(IMessageClientSendArgs args) where TEnvelope : Envelope.IEnvelope;
        void SendWithRetry<TEnvelope>(IMessageClientSendArgs args, int maxAttempts) where TEnvelope : Envelope.IEnvelope;
    }
}
