/*
 * Relays the message centre's receipt events to this endpoint's own subscribers, raising each
 * again with this endpoint as the sender. The constructor subscribes to six centre events. The
 * channel opened, closed and faulted handlers do nothing here and are virtual hooks for
 * subclasses. Each relay logs any exception a subscriber throws and rethrows it, so the failure
 * still reaches the centre that raised the event.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms
{
    public class MessageEndpoint : IMessageEndpoint
    {
        /// <summary>
        /// Occurs when a message is received on this message endpoint.
        /// </summary>
        public event EventHandler<MessageReceiptEventArgs> Receipt;
        /// <summary>
        /// Occurs when a message went through the channel communications process on this message endpoint.
        /// </summary>
        public event EventHandler<MessageReceiptEventArgs> ReceiptComplete;
        /// <summary>
        /// Occurs when a message is rejected receipt on this message endpoint.
        /// </summary>
        public event EventHandler<MessageReceiptRejectedEventArgs> ReceiptRejected;

        #region Constructor

        /// <summary>
        /// Constructs a MessageEndpoint.
        /// </summary>
        public MessageEndpoint(IMessageCentre messageCentre)
        {
            // Checked first because every subscription below dereferences the centre.
            if (messageCentre == null) { throw new ArgumentException("messageCentre must have a value"); }
            this.MessageCentre = messageCentre;
            // The subscribed handlers are virtual, so the centre ends up calling any subclass
            // overrides of them.
            this.MessageCentre.ChannelOpened += OnChannelOpened;
            this.MessageCentre.ChannelClosed += OnChannelClosed;
            this.MessageCentre.ChannelFaulted += OnChannelFaulted;
            this.MessageCentre.Receipt += OnReceipt;
            this.MessageCentre.ReceiptComplete += OnReceiptComplete;
            this.MessageCentre.ReceiptRejected += OnReceiptRejected;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only in the constructor. Subclasses use it to open and close channels, as
        /// MessageServer does.
        /// </summary>
        public IMessageCentre MessageCentre { get; private set; }

        #endregion

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Empty hooks for subclasses to react to channel lifecycle. MessageServer overrides the
        /// fault hook to raise ClientFaulted.
        /// </summary>
        protected virtual void OnChannelOpened(object sender, MessageChannelEventArgs e) { }

        protected virtual void OnChannelClosed(object sender, MessageChannelEventArgs e) { }

        protected virtual void OnChannelFaulted(object sender, MessageChannelFaultEventArgs e) { }

        protected virtual void OnReceipt(object sender, MessageReceiptEventArgs e)
        {
            try
            {
                // With no subscribers nothing is raised. Subscribers see this endpoint as the
                // sender, not the centre.
                if (this.Receipt != null) { this.Receipt(this, e); }
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "MessageEndpoint.OnReceipt: Receipt event handler threw exception.", LogEntryLevel.Error);
                // A bare throw keeps the original stack trace and sends the exception back into
                // the centre's raising code.
                throw;
            }
        }

        protected virtual void OnReceiptComplete(object sender, MessageReceiptEventArgs e)
        {
            try
            {
                if (this.ReceiptComplete != null) { this.ReceiptComplete(this, e); }
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "MessageEndpoint.OnReceiptComplete: ReceiptComplete event handler threw exception.", LogEntryLevel.Error);
                throw;
            }
        }

        protected virtual void OnReceiptRejected(object sender, MessageReceiptRejectedEventArgs e)
        {
            try
            {
                if (this.ReceiptRejected != null) { this.ReceiptRejected(this, e); }
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "MessageEndpoint.OnReceiptRejected: ReceiptRejected event handler threw exception.", LogEntryLevel.Error);
                throw;
            }
        }

        #endregion

        #endregion
    }
}
