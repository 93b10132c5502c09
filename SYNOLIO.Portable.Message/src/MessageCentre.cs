/*
 * Routes messages between named channels and one transaction manager per channel. OpenChannel
 * registers a channel with its own ChannelTransactionManager and subscribes to the channel's
 * events. Each incoming message is optionally validated, then joined to a transaction. That
 * transaction's receipt and completion callbacks raise this class's events and dispatch to a
 * handler from the optional factory. Outgoing Send calls start a new transaction on the named
 * channel's manager, with reflection bridging a runtime envelope Type to the generic overloads.
 * Channel faults, aborted transactions and failed validation each lead to CloseChannel while the
 * channel is still registered; CloseChannel detaches the handlers, disposes the channel and aborts
 * its pending transactions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using SYNOLIO.Portable.Message.Comms;
using SYNOLIO.Portable.Message.Transaction;

namespace SYNOLIO.Portable.Message
{
    public class MessageCentre : IMessageCentre
    {
        /// <summary>
        /// Open channels keyed by channel name; a name can be registered only once, and OpenChannel
        /// and CloseChannel keep this in step with _channelTransactionCoordinators.
        /// </summary>
        private IDictionary<string, IMessageChannel> _openChannels;
        /// <summary>
        /// One transaction manager per open channel under the same key; GetTransactionCoordinator
        /// throws when the key is missing, which is how sends and receipts on a closed channel
        /// fail.
        /// </summary>
        private IDictionary<string, IChannelTransactionManager> _channelTransactionCoordinators;
        /// <summary>
        /// Handlers kept between the receipt and receipt-complete callbacks of one transaction,
        /// keyed by transaction id; only messages that require an acknowledgement are stored here.
        /// </summary>
        private IDictionary<Guid, IMessageHandler> _activeMessageHandlers;
        private IMessageValidator _messageValidator;
        private IMessageHandlerFactory _messageHandlerFactory;
        private IMessageTransactionFactory _transactionFactory;
        /// <summary>
        /// Definition of the five-parameter generic Send&lt;TEnvelope&gt;, closed over the envelope
        /// type on each call to Send(Type, ...).
        /// </summary>
        private MethodInfo genericSendMethod;

        public event EventHandler<MessageReceiptEventArgs> Receipt;
        public event EventHandler<MessageReceiptEventArgs> ReceiptComplete;
        public event EventHandler<MessageReceiptRejectedEventArgs> ReceiptRejected;
        public event EventHandler<MessageChannelEventArgs> ChannelOpened;
        public event EventHandler<MessageChannelEventArgs> ChannelClosed;
        public event EventHandler<MessageChannelFaultEventArgs> ChannelFaulted;

        /// <summary>
        /// Without a handler factory, received messages only raise events; without a validator,
        /// every message is accepted.
        /// </summary>
        public MessageCentre(IMessageTransactionFactory transactionFactory)
            : this(null, null, transactionFactory)
        {
        }

        public MessageCentre(IMessageHandlerFactory messageHandlerFactory, IMessageTransactionFactory transactionFactory)
            : this(messageHandlerFactory, null, transactionFactory)
        {
        }

        public MessageCentre(IMessageValidator messageValidator, IMessageTransactionFactory transactionFactory)
            : this(null, messageValidator, transactionFactory)
        {
        }

        /// <summary>
        /// Taken by OpenChannel and CloseChannel while they change the two channel dictionaries
        /// together.
        /// </summary>
        private readonly object _openChannelsLock = new object();

        /// <summary>
        /// Initialises a new instance of the MessageCentre class.
        /// </summary>
        /// <param name="transactionFactory">Factory for transactions. Transactions are required to guarantee completion of all messages sent and received.</param>
        /// <param name="messageValidator">Validator for incoming messages.  If existing channels are visible to non-authenticated users then it is recommended to validate incoming messages for security purposes.</param>
        public MessageCentre(IMessageHandlerFactory messageHandlerFactory, IMessageValidator messageValidator, IMessageTransactionFactory transactionFactory)
        {
            // Only the transaction factory is required; the handler factory and validator may be
            // null, as the chained constructors pass.
            if (transactionFactory == null)
                throw new ArgumentException("transactionFactory must have a value");

            _openChannels = new Dictionary<string, IMessageChannel>();
            _channelTransactionCoordinators = new Dictionary<string, IChannelTransactionManager>();
            _activeMessageHandlers = new Dictionary<Guid, IMessageHandler>();
            _messageValidator = messageValidator;
            _messageHandlerFactory = messageHandlerFactory;
            _transactionFactory = transactionFactory;

            // Pre-cache generic Send<TEnvelope> method info
            genericSendMethod = this.GetType().GetMethod("Send", new[] { typeof(string), typeof(IMessage), typeof(EventHandler<MessageTransferEventArgs>), typeof(EventHandler<MessageTransferEventArgs>), typeof(EventHandler<MessageTransferFailureEventArgs>) });
        }

        /// <summary>
        /// Receipt callback handed to JoinTransaction: listeners of Receipt are told first, then
        /// the message's handler, if any.
        /// </summary>
        private void OnReceipt(object sender, MessageTransactionEventArgs e)
        {
            // Throws before any listener sees args with a missing transaction, message, channel,
            // envelope type or an empty transaction id.
            VerifyMessageTransactionEventArgs(e);

            if (Receipt != null)
            {
                Receipt.Invoke(this, new MessageReceiptEventArgs(new MessageReceipt(e.Transaction.Channel, e.EnvelopeType, e.Transaction.Message)));
            }

            // Messages implementing ICommsMessage still raise Receipt but are never passed to a
            // handler.
            if (!(e.Transaction.Message is ICommsMessage))
            {
                // For an ack-required message this creates and stores the handler, so
                // OnReceiptComplete later gets the same instance.
                IMessageHandler messageHandler = GetMessageHandler(e);
                if (messageHandler != null)
                    messageHandler.HandleReceipt(e.Transaction.Message, e.EnvelopeType, e.Transaction.Channel.Name, this);
            }
        }

        private void VerifyMessageTransactionEventArgs(MessageTransactionEventArgs e)
        {
            if (e == null || e.Transaction == null || e.Transaction.TransactionId == System.Guid.Empty || e.Transaction.Message == null || e.Transaction.Channel == null || e.EnvelopeType == null)
                throw new NullReferenceException("Event args are incomplete");
        }

        /// <summary>
        /// Completion callback handed to JoinTransaction; it mirrors OnReceipt but calls
        /// HandleReceiptComplete and then releases the stored handler.
        /// </summary>
        private void OnReceiptComplete(object sender, MessageTransactionEventArgs e)
        {
            try
            {
                VerifyMessageTransactionEventArgs(e);

                if (ReceiptComplete != null)
                {
                    ReceiptComplete.Invoke(this, new MessageReceiptEventArgs(new MessageReceipt(e.Transaction.Channel, e.EnvelopeType, e.Transaction.Message)));
                }

                if (!(e.Transaction.Message is ICommsMessage))
                {
                    IMessageHandler messageHandler = GetMessageHandler(e);
                    if (messageHandler != null)
                        messageHandler.HandleReceiptComplete(e.Transaction.Message, e.EnvelopeType, e.Transaction.Channel.Name, this);
                }
            }
            finally
            {
                // Runs even if verification, a listener or the handler throws, so the handler
                // entry for this transaction is always dropped when a transaction id is available.
                if (e != null && e.Transaction != null) FinishWithMessageHandler(e.Transaction.TransactionId);
            }
        }

        private void OnReceiptRejected(object sender, MessageReceiptRejectedEventArgs e)
        {
            if (ReceiptRejected != null)
                ReceiptRejected.Invoke(this, e);
        }

        /// <summary>
        /// Handles a fault reported by the channel itself: wraps it in an IOException, logs it,
        /// notifies listeners, then closes the channel.
        /// </summary>
        private void OnChannelFaulted(object sender, MessageChannelFaultEventArgs e)
        {
            string channelName = e.Channel.Name;
            var channelFaultedException = new IOException(string.Format("The '{0}' channel has faulted and been shutdown.  See inner exception for details", channelName), e.Fault);
            // Logging is done under the channel's own lock, the same object OpenChannel and
            // CloseChannel lock on.
            lock (e.Channel)
            {
                Log.Exception(channelFaultedException);
            }

            // Here ChannelFaulted is raised before the channel is closed, and the finally block
            // still closes it if a listener throws.
            try
            {
                if (ChannelFaulted != null)
                    ChannelFaulted.Invoke(this, new MessageChannelFaultEventArgs(e.Channel, channelFaultedException));
            }
            finally
            {
                // Make sure channel is closed & cleaned up
                if (_openChannels.ContainsKey(channelName))
                {
                    // Passing false means abort failures are logged rather than thrown back into
                    // the channel's event.
                    CloseChannel(channelName, false);
                }
            }
        }

        /// <summary>
        /// Close reported by the channel; if CloseChannel already removed the name, nothing more
        /// happens.
        /// </summary>
        private void OnChannelClosed(object sender, MessageChannelEventArgs e)
        {
            string channelName = e.Channel.Name;
            if (_openChannels.ContainsKey(channelName))
            {
                CloseChannel(channelName, false);
            }
        }

        /// <summary>
        /// Abort callback given to each ChannelTransactionManager; one aborted transaction brings
        /// down its whole channel.
        /// </summary>
        private void OnTransactionAbort(object sender, MessageTransactionEventArgs e)
        {
            if (e == null || e.Transaction == null)
                throw new ArgumentNullException("Event args are incomplete");

            // The handler is released before faulting, so it is dropped even if faulting throws.
            FinishWithMessageHandler(e.Transaction.TransactionId);

            var channelFaultedException = new IOException(string.Format("Transaction '{0}' has been aborted. The '{1}' channel has faulted and been shutdown.  See inner exception for details",
                                                                        e.Transaction.TransactionId,
                                                                        e.Transaction.Channel.Name),
                                                                        e.Transaction.AbortException);

            FaultChannel(e.Transaction.Channel, channelFaultedException);
        }

        /// <summary>
        /// Closes first and then raises ChannelFaulted, the reverse of OnChannelFaulted; a null
        /// channel or one no longer registered raises no event.
        /// </summary>
        private void FaultChannel(IMessageChannel channel, Exception faultException)
        {
            if (channel != null && _openChannels.ContainsKey(channel.Name))
            {
                CloseChannel(channel.Name, false);
                if (ChannelFaulted != null)
                    ChannelFaulted.Invoke(this, new MessageChannelFaultEventArgs(channel, faultException));
            }
        }

        /// <summary>
        /// Entry point for every message a subscribed channel receives; null, already-handled or
        /// incomplete args are logged and dropped without faulting the channel.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceiptEventArgs e)
        {
            var channel = (IMessageChannel)sender;
            try
            {
                if (e == null)
                {
                    Log.Error("MessageCentre.OnMessageReceived: MessageReceiptEventArgs are null!");
                    return;
                }
                

                // A receipt already marked handled is left alone.
                if (e.IsHandled)
                {
                    Log.Debug("MessageCentre.OnMessageReceived: MessageReceiptEventArgs.IsHandled is true. Not handling.");
                    return;
                }

                if (e.Receipt == null)
                {
                    Log.Error("MessageCentre.OnMessageReceived: MessageReceiptEventArgs.Receipt is null");
                    return;
                }

                if (e.Receipt.Message == null)
                {
                    Log.Error("MessageCentre.OnMessageReceived: MessageReceiptEventArgs.Receipt.Message is null");
                    return;
                }

                // Stays null when there is no validator, which the next check treats as a pass.
                IMessageValidationResult validationResult = null;

                if (_messageValidator != null)
                {
                    validationResult = _messageValidator.Validate(e.Receipt);
                }

                // A failed validation raises ReceiptRejected, then faults and closes the whole
                // channel, so no further messages arrive on it.
                if (validationResult != null && validationResult.Failed)
                {
                    Log.Warning("Incoming message rejected: {0}", validationResult.FailedReason);
                    OnReceiptRejected(this, new MessageReceiptRejectedEventArgs(e.Receipt, validationResult));

                    // If the message is invalid, abort the whole channel.
                    // This isn't very tolerant to noisy networks, but it is secure.
                    var channelFaultedException = new IOException(string.Format("Message validation failed, channel '{0}' has been closed. {1}", e.Receipt.Channel.Name, validationResult.FailedReason));
                    FaultChannel(e.Receipt.Channel, channelFaultedException);
                    return;
                }

                // Throws MessageTransactionException if the channel was closed in the meantime;
                // the catch below logs and rethrows it.
                var channelTransactionCoordinator = GetTransactionCoordinator(e.Receipt.Channel.Name);

                Log.Debug("MessageCentre: JoinTransaction on channel '"+e.Receipt.Channel.Name+"' for message TransactionId='"+e.Receipt.Message.TransactionId+"' type '"+e.Receipt.Message.GetType().FullName+"'");

                // JoinTransaction is generic over an envelope type known only at runtime, so it is
                // found by its parameter list, closed over e.Receipt.EnvelopeType and invoked,
                // with OnReceipt and OnReceiptComplete as the transaction's callbacks; exceptions
                // thrown inside it arrive wrapped in TargetInvocationException.
                channelTransactionCoordinator.GetType()
                    .GetMethod("JoinTransaction", new[] { typeof(IMessage), typeof(EventHandler<MessageTransactionEventArgs>), typeof(EventHandler<MessageTransactionEventArgs>) })
                    .MakeGenericMethod(e.Receipt.EnvelopeType)
                    .Invoke(channelTransactionCoordinator, new object[] { e.Receipt.Message, new EventHandler<MessageTransactionEventArgs>(OnReceipt), new EventHandler<MessageTransactionEventArgs>(OnReceiptComplete) });

                Log.Debug("MessageCentre: JoinTransaction complete on channel '" + e.Receipt.Channel.Name + "' for message TransactionId='" + e.Receipt.Message.TransactionId + "' type '" + e.Receipt.Message.GetType().FullName + "'");
            }
            catch (Exception ex)
            {
                // Rethrown after logging, so whoever raised Received sees the failure.
                Log.Exception(ex, "MessageCentre.OnMessageReceived: Threw unhandled exception.", LogEntryLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns the stored handler for the transaction if there is one, otherwise a new one from
        /// the factory, or null when there is no factory.
        /// </summary>
        private IMessageHandler GetMessageHandler(MessageTransactionEventArgs args)
        {
            IMessageHandler messageHandler = null;

            if (_activeMessageHandlers.ContainsKey(args.Transaction.TransactionId))
                return _activeMessageHandlers[args.Transaction.TransactionId];

            if (_messageHandlerFactory != null)
            {
                try
                {
                    // The factory's Create method is closed over the message's runtime type, so a
                    // concrete message class gets its own handler type rather than one for
                    // IMessage.
                    messageHandler = (IMessageHandler)_messageHandlerFactory.GetType().GetMethod("Create").MakeGenericMethod(args.Transaction.Message.GetType()).Invoke(_messageHandlerFactory, null);
                }
                catch (Exception e)
                {
                    Log.Exception(e, "MessageCentre.GetMessageHandler: Threw unhandled exception whilst trying to invoke Create on MessageHandlerFactory.", LogEntryLevel.Error);
                    throw;
                }

                // Only ack-required messages are stored, so OnReceiptComplete reuses the handler;
                // for other messages each callback asks the factory for a new one.
                if (args.Transaction.Message.IsAckRequired)
                    _activeMessageHandlers.Add(args.Transaction.TransactionId, messageHandler);
            }

            return messageHandler;
        }

        /// <summary>
        /// Called from OnReceiptComplete and OnTransactionAbort; an unknown id is a no-op.
        /// </summary>
        private void FinishWithMessageHandler(Guid transactionId)
        {
            if (_activeMessageHandlers.ContainsKey(transactionId))
                _activeMessageHandlers.Remove(transactionId);
        }

        private IChannelTransactionManager GetTransactionCoordinator(string channelName)
        {
            if (!_channelTransactionCoordinators.ContainsKey(channelName))
                throw new MessageTransactionException(string.Format("There is no transaction coordinator for the '{0}' channel.  Most likely the channel faulted was cleaned up", channelName));

            return _channelTransactionCoordinators[channelName];
        }

        /// <summary>
        /// Registers a closed, named channel under a name not yet in use, wires up its events and
        /// opens it.
        /// </summary>
        public void OpenChannel(IMessageChannel channel)
        {
            if (channel == null)
                throw new ArgumentNullException("channel must have a value");

            if (string.IsNullOrWhiteSpace(channel.Name))
                throw new ArgumentException("channel does not have a name");

            // The channel must be passed in closed; this method opens it itself.
            if (channel.IsOpen)
                throw new ArgumentException("channel is already open");

            lock (_openChannelsLock)
            {
                if (_openChannels.ContainsKey(channel.Name))
                    throw new ArgumentException(string.Format("Already listening for messages from channel called '{0}'.  If you want to change the channel first call CloseChannel(...)", channel.Name));

                // Both dictionaries are filled before Open, so a message arriving during Open
                // already finds its transaction coordinator.
                _openChannels.Add(channel.Name, channel);
                _channelTransactionCoordinators.Add(channel.Name, new ChannelTransactionManager(_transactionFactory, channel, OnTransactionAbort));

                lock (channel)
                {
                    // Handlers are attached before Open for the same reason: events raised while
                    // opening are not missed.
                    channel.Faulted += OnChannelFaulted;
                    channel.Received += OnMessageReceived;
                    channel.Closed += OnChannelClosed;

                    try
                    {
                        channel.Open();
                    }
                    catch
                    {
                        // If Open throws, every step above is undone, so the same name can be
                        // opened again; the original exception is then rethrown.
                        channel.Faulted -= OnChannelFaulted;
                        channel.Received -= OnMessageReceived;
                        channel.Closed -= OnChannelClosed;
                        _openChannels.Remove(channel.Name);
                        _channelTransactionCoordinators.Remove(channel.Name);
                        throw;
                    }
                }
            }

            // Raised outside the lock, after the channel is open and registered.
            if (ChannelOpened != null)
                ChannelOpened.Invoke(this, new MessageChannelEventArgs(channel));
            Log.Debug("MessageCentre.OpenChannel(): Channel {0}", channel.Name);
        }

        /// <summary>
        /// The public path rethrows failures from aborting the channel's transactions.
        /// </summary>
        public void CloseChannel(string channelName)
        {
            CloseChannel(channelName, true);
        }

        /// <summary>
        /// Detaches, closes, disposes and unregisters a channel, then aborts its transactions; an
        /// unknown name is only logged. With throwExceptions true, an abort failure is rethrown
        /// only after cleanup and the ChannelClosed event.
        /// </summary>
        private void CloseChannel(string channelName, bool throwExceptions)
        {
            if (string.IsNullOrWhiteSpace(channelName))
                throw new ArgumentException("channelName must have a value");

            IMessageChannel channel = null;
            ExceptionDispatchInfo abortFailure = null;

            lock (_openChannelsLock)
            {
                if (!_openChannels.ContainsKey(channelName))
                {
                    Log.Debug("MessageCentre.CloseChannel: _openChannels does not contain " + channelName);
                }
                else
                {
                    Log.Debug("MessageCentre.CloseChannel: Requested for " + channelName);
                    channel = GetChannel(channelName);

                    lock (channel)
                    {
                        // Detaching before Close keeps a Closed or Faulted event raised during
                        // Close from re-entering OnChannelClosed or OnChannelFaulted on this
                        // thread, which the reentrant lock would otherwise allow.
                        channel.Faulted -= OnChannelFaulted;
                        channel.Received -= OnMessageReceived;
                        channel.Closed -= OnChannelClosed;

                        if (channel.IsOpen)
                            channel.Close();

                        channel.Dispose();
                    }

                    _openChannels.Remove(channelName);

                    if (_channelTransactionCoordinators.ContainsKey(channelName))
                    {
                        IChannelTransactionManager channelTransactionCoordinator = _channelTransactionCoordinators[channelName];
                        try
                        {
                            // The flag is passed on to the manager as well.
                            channelTransactionCoordinator.AbortAllTransactions(throwExceptions);
                        }
                        catch (Exception e)
                        {

                            // ExceptionDispatchInfo keeps the original stack trace for the rethrow
                            // at the end of this method.
                            if (throwExceptions)
                                abortFailure = ExceptionDispatchInfo.Capture(e);

                            // A failure while logging is swallowed so the coordinator is still
                            // removed below.
                            try
                            {
                                Log.Warning("MessageCentre.CloseChannel: Unhandled exception from IChannelTransactionManager.AbortAllTransactions on channel '" + channel.Name + "'. " + System.Environment.NewLine + e.Message + System.Environment.NewLine + e.StackTrace);
                            }
                            catch
                            {
                            } // Nothing we can do anyway.
                        }

                        _channelTransactionCoordinators.Remove(channelName);
                    }
                }
            }

            // A null channel means the name was not registered, so no ChannelClosed event is
            // raised.
            if(channel == null)
            {
                Log.Debug("MessageCentre.CloseChannel: Channel {0} already closed.", channelName);
                return;
            }

            // Raised outside the lock and before any captured abort failure is rethrown, so
            // listeners hear of the close either way.
            if (ChannelClosed != null)
                ChannelClosed.Invoke(this, new MessageChannelEventArgs(channel));
            Log.Debug("MessageCentre.CloseChannel: Channel {0} closed", channelName);

            if (abortFailure != null)
                abortFailure.Throw();
        }

        /// <summary>
        /// With throwExceptions true, the first abort failure rethrown by CloseChannel ends the
        /// loop and leaves the remaining channels open.
        /// </summary>
        public void CloseAllChannels(bool throwExceptions)
        {
            // Copy the keys into an array, because it's gonna change at the same time we iterate this collection
            foreach (string channelName in _openChannels.Keys.ToArray<string>())
            {
                CloseChannel(channelName, throwExceptions);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for a name that is not registered; Send relies on this
        /// to reject unknown channels.
        /// </summary>
        private IMessageChannel GetChannel(string channelName)
        {
            if (!_openChannels.ContainsKey(channelName))
                throw new InvalidOperationException(string.Format("No open channel called '{0}'", channelName));

            return _openChannels[channelName];
        }

        /// <summary>
        /// Runtime-typed send without callbacks: finds the generic Send&lt;TEnvelope&gt;(string,
        /// IMessage) by parameter list on each call and closes it over envelopeType; errors from
        /// inside arrive as TargetInvocationException and are logged and rethrown.
        /// </summary>
        public void Send(Type envelopeType, string channelName, IMessage message)
        {
            if (envelopeType == null)
                throw new ArgumentNullException("envelopeType must have a value");

            try
            {
                // Use reflection to invoke the generic Send method
                this.GetType().GetMethod("Send", new[] { typeof(string), typeof(IMessage) })
                    .MakeGenericMethod(envelopeType)
                    .Invoke(this, new object[] { channelName, message });
            }
            catch (Exception e)
            {
                Log.Exception(e, "MessageCentre.Send: Threw unhandled exception whilst attempting to invoke Send for envelopeType='" + envelopeType.FullName + "'.", LogEntryLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Runtime-typed send with callbacks, using the method found in the constructor rather than
        /// a lookup per call.
        /// </summary>
        public void Send(Type envelopeType, string channelName, IMessage message, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<MessageTransferFailureEventArgs> onDeliveryFailed)
        {
            if (envelopeType == null)
                throw new ArgumentNullException("envelopeType must have a value");

            try
            {
                // Use reflection to invoke the generic Send method
                genericSendMethod
                    .MakeGenericMethod(envelopeType)
                    .Invoke(this, new object[] { channelName, message, onDeliveryAcknowledged, onDeliveryComplete, onDeliveryFailed });
            }
            catch (Exception e)
            {
                Log.Exception(e, "MessageCentre.Send: Threw unhandled exception whilst attempting to invoke Send for envelopeType='" + envelopeType.FullName + "'.", LogEntryLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Sends with no delivery callbacks, so failures other than argument or channel errors are
        /// not reported to the caller.
        /// </summary>
        public void Send<TEnvelope>(string channelName, IMessage message)
            where TEnvelope : Envelope.IEnvelope
        {
            Send<TEnvelope>(channelName, message, null, null, null);
        }

        /// <summary>
        /// Starts a new transaction for the message on the named channel's manager, translating
        /// transaction callbacks into transfer callbacks.
        /// </summary>
        public void Send<TEnvelope>(string channelName, IMessage message, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<MessageTransferFailureEventArgs> onDeliveryFailed)
            where TEnvelope : Envelope.IEnvelope
        {
            if (string.IsNullOrWhiteSpace(channelName))
                throw new ArgumentNullException("channelName must have a value");
            if (message == null)
                throw new ArgumentNullException("message must have a value");

            // A message that already has a transaction id is cloned and the copy's id cleared, so
            // the caller's object keeps its id; from here on message refers to the copy, including
            // in the callbacks and the log.
            if (message.TransactionId != null)
            {
                message = message.Clone();
                message.TransactionId = null;
            }

            // An unknown channel throws here, before any transaction starts, and is not reported
            // through onDeliveryFailed.
            var channel = GetChannel(channelName);

            // The wrappers turn transaction events into transfer events carrying the message,
            // channel and envelope type; each stays null when the caller gave no callback.
            EventHandler<MessageTransactionEventArgs> onTransactionAcknowledged = null;
            if (onDeliveryAcknowledged != null)
                onTransactionAcknowledged = (s, e) => { onDeliveryAcknowledged.Invoke(this, new MessageTransferEventArgs(message, channel, typeof(TEnvelope))); };

            EventHandler<MessageTransactionEventArgs> onTransactionComplete = null;
            if (onDeliveryComplete != null)
                onTransactionComplete = (s, e) => { onDeliveryComplete.Invoke(this, new MessageTransferEventArgs(message, channel, typeof(TEnvelope))); };

            // Failures while creating the transaction, including a missing coordinator, go to
            // onDeliveryFailed and are not rethrown; with no callback they are dropped.
            try
            {
                // Times NewTransaction only, for the debug log below.
                var perfTimer = System.Diagnostics.Stopwatch.StartNew();
                GetTransactionCoordinator(channelName).NewTransaction<TEnvelope>(message, onTransactionAcknowledged, onTransactionComplete);
                perfTimer.Stop();
                Log.Debug("MessageCentre: Send generated NewTransaction '" + message.TransactionId+"' on channel '"+channelName+"' for message type '"+message.GetType().FullName+"'. Took " + perfTimer.ElapsedMilliseconds + "ms.");
            }
            catch (Exception ex)
            {
                if (onDeliveryFailed != null)
                    onDeliveryFailed.Invoke(this, new MessageTransferFailureEventArgs(message, channel, typeof(TEnvelope), ex));
            }
        }
    }
}
