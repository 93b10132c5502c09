/*
 * Declares the receipt events shared by every endpoint. It adds a server contract with start and
 * stop lifecycle events, and with events for each client that connects, disconnects or faults.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms
{
    public interface IMessageEndpoint
    {
        /// <summary>
        /// IMessageClient and IMessageServer both inherit these three receipt events.
        /// </summary>
        event EventHandler<MessageReceiptEventArgs> Receipt;
        event EventHandler<MessageReceiptEventArgs> ReceiptComplete;
        event EventHandler<MessageReceiptRejectedEventArgs> ReceiptRejected;
    }

    public interface IMessageServer : IMessageEndpoint
    {
        event EventHandler Started;
        event EventHandler Stopped;

        event EventHandler<MessageServerClientEventArgs> ClientConnected;
        event EventHandler<MessageServerClientEventArgs> ClientDisconnected;
        event EventHandler<MessageServerClientFaultEventArgs> ClientFaulted;

        void Start();
        void Stop();
    }
}
