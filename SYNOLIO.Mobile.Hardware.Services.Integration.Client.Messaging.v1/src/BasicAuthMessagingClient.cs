using SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Comms;
using SYNOLIO.Portable.Message.Comms.Subscription;
using SYNOLIO.Portable.Message.Envelope;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1
{
    using Log = SYNOLIO.Portable.Message.Log;

    /// <summary>
    /// Base for clients that send signed envelopes of type TEnvelope through a single messenger.
    /// Derived classes supply the messenger through SetMessenger and expose typed operations built
    /// on Send, SubmitRequest and Subscribe.
    /// </summary>
    public abstract class BasicAuthMessagingClient<TEnvelope>
        where TEnvelope : IEnvelope
    {
        /// <summary>
        /// Reference to message queue client.
        /// </summary>
        private IMessageSubscriptionClient Messenger;

        /// <summary>
        /// Username to use when submitting requests (in production this needs to stay hidden).
        /// </summary>
        private string username;

        /// <summary>
        /// Password to use when submitting requests (in production this needs to stay hidden).
        /// </summary>
        private string password;

        /// <summary>
        /// Connected event.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Disconnected event.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Faulted event.
        /// </summary>
        public event EventHandler<Exception> Faulted;

        /// <summary>
        /// Record published event.
        /// </summary>
        public event EventHandler<IOutboundRecord> RecordPublished;

        /// <summary>
        /// Returns true if Messenger is connected.
        /// </summary>
        public bool IsConnected
        {
            // False both before SetMessenger is called and while the messenger reports no
            // connection.
            get { return Messenger != null && Messenger.IsConnected; }
        }

        /// <summary>
        /// Timeout for requests (not including time handling comms failures). Defaults to 30 seconds.
        /// </summary>
        public TimeSpan RequestTimeout { get; private set; }

        /// <summary>
        /// Holds every wait handle that is currently blocking a caller, so that OnDisconnected can
        /// release them all. All access goes through connectionWaitHandlesLock.
        /// </summary>
        private List<ManualResetEvent> connectionWaitHandles = new List<ManualResetEvent>();
        private readonly object connectionWaitHandlesLock = new object();

        /// <summary>
        /// Create new instance.
        /// </summary>
        public BasicAuthMessagingClient(string username, string password)
        {
            this.username = username;
            this.password = password;

            // Default used by SubmitRequest when no per-call timeout is given. It has a private
            // setter, so it changes only inside this class.
            this.RequestTimeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// Connect Messenger (start communications). Will promptly return.
        /// </summary>
        public void Connect()
        {
            // Connect and Disconnect only forward to the messenger. Derived classes must call
            // SetMessenger first, typically from their constructor.
            if (this.Messenger == null)
                throw new InvalidOperationException("Messenger instance is null. This will happen if the class that implements this abstract class has not yet called SetMessenger.");

            this.Messenger.Connect();
        }

        /// <summary>
        /// Disconnect Messenger (stop communications). Will promptly return.
        /// </summary>
        public void Disconnect()
        {
            if (this.Messenger == null)
                throw new InvalidOperationException("Messenger instance is null. This will happen if the class that implements this abstract class has not yet called SetMessenger.");

            this.Messenger.Disconnect();
        }

        /// <summary>
        /// Send message.
        /// </summary>
        /// <param name="message"></param>
        /// <exception cref="System.TimeoutException">Thrown if waitForDeliveryConfirmation is not null and no confirmation is received within allotted time.</exception>
        protected void Send<TMessage>(TMessage message, TimeSpan? waitForDeliveryConfirmation = null)
            where TMessage : Message
        {
            BasicAuthMessage authorizedMessage = this.CreateAuthorizedMessage(message);

            try
            {
                // determine whether to send with callbacks for delivery confirmation
                if (waitForDeliveryConfirmation != null)
                {
                    // The handle is registered before sending, so a disconnect that happens
                    // mid-send can still find and release it.
                    ManualResetEvent waitForComplete = new ManualResetEvent(false);
                    lock (this.connectionWaitHandlesLock)
                        connectionWaitHandles.Add(waitForComplete);
                    bool complete = false;
                    Exception fault = null;
                    try
                    {
                        // send
                        MessageClientSendArgs args = new MessageClientSendArgs(
                            authorizedMessage,
                            null,
                            (object s, MessageTransferEventArgs e) =>
                            {
                                waitForComplete.Set();
                            },
                            (object s, MessageTransferFailureEventArgs e) =>
                            {
                                // The failure callback runs on a messenger thread. The captured
                                // `fault` is read only after the wait has ended.
                                fault = e.Fault;
                                waitForComplete.Set();
                            });

                        this.Messenger.Send<TEnvelope>(args);

                        // wait for response
                        try
                        {
                            // The result is false on timeout. If the handle was disposed by a
                            // disconnect, `complete` stays false, so the caller sees a
                            // TimeoutException rather than a disposal error.
                            complete = waitForComplete.WaitOne(waitForDeliveryConfirmation.Value);
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore -- happens if this.Disconnect() is called in the middle of a request
                        }
                    }
                    finally
                    {
                        lock (this.connectionWaitHandlesLock)
                        {
                            // Here the handle is disposed even if OnDisconnected removed it
                            // already. A second Dispose that throws ObjectDisposedException is
                            // ignored.
                            connectionWaitHandles.Remove(waitForComplete);
                            try
                            {
                                waitForComplete.Dispose();
                            }
                            catch (ObjectDisposedException)
                            {
                                // ignore
                            }
                        }
                    }

                    // The timeout check comes before the fault check. A send that neither
                    // completed nor failed in time is reported as a timeout.
                    if (!complete)
                        throw new TimeoutException("Delivery confirmation not received within time defined by waitForDeliveryConfirmation.");

                    if (fault != null)
                        throw new Exception("Failed to send message. See inner exception for more details.", fault);
                }
                else
                {
                    // don't wait, just send and return
                    this.Messenger.Send<TEnvelope>(authorizedMessage);
                }
            }
            catch (Exception ex)
            {
                // Every exception in this method, including the TimeoutException and the wrapped
                // send failure above, is passed to OnFaulted and then rethrown to the caller.
                this.OnFaulted(ex);
                throw;
            }
        }

        /// <summary>
        /// Submit request. Generates a response to return to the caller.
        /// </summary>
        /// <typeparam name="TResponse">Type of response expected.</typeparam>
        /// <typeparam name="TRequest">Type of request being submitted.</typeparam>
        /// <param name="request">Request.</param>
        /// <param name="requestTimeout">Timeout for this request (for this type only). Otherwise default is used.</param>
        /// <returns>Response.</returns>
        /// <exception cref="System.TimeoutException">Thrown if response not received in time.</exception>
        protected TResponse SubmitRequest<TRequest, TResponse>(TRequest request, TimeSpan? requestTimeout = null)
            where TRequest : Message, IRequestMessage
            where TResponse : Message, IResponseMessage
        {
            TResponse response = null;

            // ensure the request has a unique identifier
            if (request.RequestId == default(Guid))
                request.RequestId = Guid.NewGuid();

            // The envelope is built for the request's runtime type. When that type is a subclass
            // of TRequest, the resulting closed generic is a different type and this cast yields
            // null.
            BasicAuthMessage<TRequest> authRequest = this.CreateAuthorizedMessage(request) as BasicAuthMessage<TRequest>;
            ManualResetEvent waitForResponse = new ManualResetEvent(false);
            lock (this.connectionWaitHandlesLock)
                connectionWaitHandles.Add(waitForResponse);
            Exception fault = null;
            bool wasDisconnected = false;
            bool responded = false;

            // Published records that arrive while this request is pending are raised by
            // Messenger_Receipt alone. The response to this request ends the wait.
            EventHandler<MessageReceiptEventArgs> receiptHandler = (object s, MessageReceiptEventArgs e) =>
            {
                if (e.Receipt.Message is TResponse responseMessage && responseMessage.RequestId == request.RequestId)
                {
                    // The response carries the RequestId of the request it answers.
                    try
                    {
                        response = responseMessage;
                        waitForResponse.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore
                    }
                }
            };

            // define fault handler
            EventHandler<MessageChannelFaultEventArgs> faultHandler = (object s, MessageChannelFaultEventArgs e) =>
            {
                try
                {
                    // This runs on a messenger thread and may fire after the method has returned
                    // and disposed the handle. That is why ObjectDisposedException is swallowed
                    // rather than logged.
                    fault = e.Fault;
                    waitForResponse.Set();
                }
                catch (ObjectDisposedException)
                {
                    // ignore
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, nameof(SubmitRequest) + ".faultHandler: threw unhandled exception");
                }
            };

            // define disconnect handler
            EventHandler disconnectHandler = (object s, EventArgs e) =>
            {
                try
                {
                    // Marks the loss of connection so that, after waking, the method reports a
                    // disconnect instead of a timeout.
                    wasDisconnected = true;
                    waitForResponse.Set();
                }
                catch (ObjectDisposedException)
                {
                    // ignore
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, nameof(SubmitRequest) + ".disconnectHandler: threw unhandled exception");
                }
            };            

            // dispatch request                
            this.Messenger.Receipt += receiptHandler;
            this.Messenger.Faulted += faultHandler;
            this.Messenger.Disconnected += disconnectHandler;

            try
            {                
                //dispatch message
                MessageClientSendArgs messageClientSendArgs = new MessageClientSendArgs(authRequest, AckArgs, ResponseArgs, FaultArgs);
                // The acknowledgement, response and failure callbacks are local functions declared
                // below. They capture `fault` and `waitForResponse` from this call.
                this.Messenger.Send<TEnvelope>(messageClientSendArgs);

                //define behaviours
                void AckArgs(object s, MessageTransferEventArgs e)
                {
                   Log.Debug($"{nameof(SubmitRequest)}: Request acknowledged.");
                }

                void ResponseArgs(object s, MessageTransferEventArgs e)
                {

                    Log.Debug($"{nameof(SubmitRequest)}: Request complete.");
                }

                // A transfer failure both logs the error and wakes the waiting thread, so the
                // request ends immediately rather than at its timeout.
                void FaultArgs(object s, MessageTransferFailureEventArgs e)
                {
                    Log.Exception(e.Fault, $"{nameof(SubmitRequest)}: Request failed.");

                    // notify
                    try
                    {
                        fault = e.Fault;
                        waitForResponse.Set();
                    }
                    // handle exceptions from events happening after this method has returned
                    catch (ObjectDisposedException)
                    {
                        // ignore
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex, $"{nameof(SubmitRequest)}.MessageClientSendArgs: threw unhandled exception");
                    }
                };

                //wait for response
                try
                {
                    // A per-call timeout overrides the RequestTimeout property. For example,
                    // passing 5 seconds waits 5 seconds even though the default is 30.
                    responded = waitForResponse.WaitOne(requestTimeout ?? RequestTimeout);
                }
                catch (ObjectDisposedException)
                {
                    // ignore -- happens if this.Disconnect() is called in the middle of a request
                }
            }
            finally
            {
                // Handlers are detached on every exit path. Otherwise each request would leave
                // three handlers on the messenger, and they would keep firing against a disposed
                // handle.
                if (this.Messenger != null)
                {
                    this.Messenger.Receipt -= receiptHandler;
                    this.Messenger.Faulted -= faultHandler;
                    this.Messenger.Disconnected -= disconnectHandler;
                }

                lock (this.connectionWaitHandlesLock)
                {
                    // Remove returns false when OnDisconnected has already taken and disposed this
                    // handle, so the handle is disposed only once here.
                    if (connectionWaitHandles.Remove(waitForResponse))
                    {
                        try
                        {
                            waitForResponse.Dispose();
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore
                        }
                    }
                }
            }

            // throw exception within caller's stack frame
            if (fault != null)
            {
                throw new Exception($"Request cancelled as a fault occurred. See inner exception for details.", fault);
            }

            if (wasDisconnected)
                throw new Exception("Connection was lost before response received.");

            // A wake-up without a fault or disconnect is treated as a timeout unless the response
            // arrived.
            if (!responded || response == null)
                throw new TimeoutException($"Failed to get a response within {nameof(RequestTimeout)}");

            return response;
        }

        /// <summary>
        /// Set instance of messenger class. Must be called before Connect().
        /// </summary>
        /// <param name="messenger"></param>
        protected void SetMessenger(IMessageSubscriptionClient messenger)
        {
            // Handlers are detached from the previous messenger so that its connection events no
            // longer reach this client after the replacement.
            if (this.Messenger != null)
            {
                // unhook handlers
                this.Messenger.Connected -= this.Messenger_Connected;
                this.Messenger.Disconnected -= this.Messenger_Disconnected;
                this.Messenger.Faulted -= this.Messenger_Faulted;
            }

            // `messenger` must not be null. The subscriptions below dereference it right away.
            this.Messenger = messenger;

            // hook new client
            this.Messenger.Connected += this.Messenger_Connected;
            this.Messenger.Disconnected += this.Messenger_Disconnected;
            this.Messenger.Faulted += this.Messenger_Faulted;
        }

        /// <summary>
        /// Creates an authorized message envelope.
        /// </summary>
        /// <param name="message">Message to envelope.</param>
        /// <returns>Authorized message.</returns>
        protected virtual BasicAuthMessage CreateAuthorizedMessage(IMessage message)
        {
            Type type = typeof(BasicAuthMessage<>);
            Type[] paramTypes = new Type[] { message.GetType() };
            // The envelope type is closed over the message's runtime type, not the static type.
            // That type needs a public constructor taking the message. If the created object does
            // not derive from BasicAuthMessage, the `as` gives null and the next line throws.
            BasicAuthMessage authorizedMessage = Activator.CreateInstance(type.MakeGenericType(paramTypes), message) as BasicAuthMessage;
            // Credentials are attached to every outgoing envelope, so each message is signed
            // individually rather than once per connection.
            authorizedMessage.SetAuthorization(this.username, this.password);
            authorizedMessage.SetVersions();
            return authorizedMessage;
        }

        protected virtual BasicAuthCommsMessage<TMessage> CreateAuthorizedCommsMessage<TMessage>(TMessage message)
            where TMessage : ICommsMessage
        {
            // Unlike CreateAuthorizedMessage, this closes the generic over the compile-time type
            // TMessage.
            BasicAuthCommsMessage<TMessage> authorizedMessage = new BasicAuthCommsMessage<TMessage>(message);
            authorizedMessage.SetAuthorization(this.username, this.password);
            authorizedMessage.SetVersions();
            return authorizedMessage;
        }


        /// <summary>
        /// Subscribe to a topic for published messages
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="waitForConfirmation">If a timespan is specified the method will block until a confirmation message is received from server or return false if the wait time exceeds.</param>
        /// <exception cref="System.TimeoutException">Thrown if waitForConfirmation is specified and response isn't received in time.</exception>
        protected void Subscribe(string topic, TimeSpan? waitForConfirmation = null)
        {
            try
            {
                // determine whether to send with callbacks for delivery confirmation
                if (waitForConfirmation != null)
                {
                    ManualResetEvent confirmationReceived = new ManualResetEvent(false);
                    lock (this.connectionWaitHandlesLock)
                        connectionWaitHandles.Add(confirmationReceived);

                    bool complete = false;
                    try
                    {
                        
                        // The callback only signals the handle. A confirmation that arrives after
                        // the wait ended hits a disposed handle inside the messenger's thread.
                        this.Messenger.Subscribe<TEnvelope>
                            (topic, (object s, MessageTransferEventArgs e) => 
                            {
                                // notify
                                confirmationReceived.Set(); 
                            });
                        
                        // wait for response
                        try
                        {
                            // The result is false both on timeout and when a disconnect disposed
                            // the handle. Either way the result becomes a TimeoutException, which
                            // goes to OnFaulted and then to the caller below.
                            complete = confirmationReceived.WaitOne(waitForConfirmation.Value);
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore -- happens if this.Disconnect() is called in the middle of a request
                        }
                    }
                    finally
                    {
                        lock (this.connectionWaitHandlesLock)
                        {
                            if (connectionWaitHandles.Remove(confirmationReceived))
                            {
                                try
                                {
                                    confirmationReceived.Dispose();
                                }
                                catch (ObjectDisposedException)
                                {
                                    // ignore
                                }
                            }
                        }
                    }

                    if (!complete)
                        throw new TimeoutException("Subscription was not confirmed within time specified by waitForConfirmation");
                }
                else
                {
                    // don't wait, just send and return
                    this.Messenger.Subscribe<TEnvelope>(topic);
                }
            }
            catch (Exception ex)
            {
                // Subscription failures, including the timeout, are reported through the Faulted
                // event and rethrown to the caller.
                this.OnFaulted(ex);
                throw;
            }
        }        

        /// <summary>
        /// Unsubscribe from topic.
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="waitForConfirmation">If a timespan is specified the method will block until a confirmation message is received from server or return false if the wait time exceeds.</param>
        /// <exception cref="System.TimeoutException">Thrown if waitForConfirmation is specified and response isn't received in time.</exception>
        protected void Unsubscribe(string topic, TimeSpan? waitForConfirmation = null)
        {
            try
            {
                // determine whether to send with callbacks for delivery confirmation
                if (waitForConfirmation != null)
                {
                    ManualResetEvent confirmationReceived = new ManualResetEvent(false);
                    lock (this.connectionWaitHandlesLock)
                        connectionWaitHandles.Add(confirmationReceived);

                    bool complete = false;
                    try
                    {
                        // Mirrors Subscribe: the handle is registered first so that a disconnect
                        // during the wait releases it.
                        this.Messenger.Unsubscribe<TEnvelope>
                            (topic, (object s, MessageTransferEventArgs e) =>
                            {
                                // notify
                                confirmationReceived.Set();
                            });                        

                        // wait for response
                        try
                        {
                            complete = confirmationReceived.WaitOne(waitForConfirmation.Value);
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore -- happens if this.Disconnect() is called in the middle of a request
                        }
                    }
                    finally
                    {
                        lock (this.connectionWaitHandlesLock)
                        {
                            if (connectionWaitHandles.Remove(confirmationReceived))
                            {
                                try
                                {
                                    confirmationReceived.Dispose();
                                }
                                catch (ObjectDisposedException)
                                {
                                    // ignore
                                }
                            }
                        }
                    }

                    if (!complete)
                        throw new TimeoutException("Subscription was not confirmed within time specified by waitForConfirmation");
                }
                else
                {
                    // don't wait, just send and return
                    this.Messenger.Unsubscribe<TEnvelope>(topic);
                }
            }
            catch (Exception ex)
            {
                // As in Subscribe, failures reach subscribers of Faulted and then the caller.
                this.OnFaulted(ex);
                throw;
            }
        }

        /// <summary>
        /// Guard for derived classes to call before sending. It fails fast when SetMessenger has
        /// not been called or the connection is down, instead of letting a send fail deep inside
        /// the messenger.
        /// </summary>
        protected void EnsureClientReady()
        {
            if (this.Messenger == null)
                throw new InvalidOperationException("Messenger instance is null. This will happen if the class that implements this abstract class has not yet called SetMessenger.");
            if (!this.Messenger.IsConnected)
                throw new InvalidOperationException("Not Connected.");
        }

        /// <summary>
        /// Called from the messenger's Connected event, after the receipt handler has been
        /// attached.
        /// </summary>
        protected virtual void OnConnected()
        {
            // raise
            if (this.Connected != null)
                this.Connected(this, new EventArgs());
        }

        /// <summary>
        /// The Disconnected event is raised first. The finally block still releases pending waits
        /// even if a subscriber throws.
        /// </summary>
        protected virtual void OnDisconnected()
        {
            try
            {
                // raise
                if (this.Disconnected != null)
                    this.Disconnected(this, new EventArgs());
            }
            finally
            {
                // The lock is held while disposing, so a method's finally block cannot remove and
                // dispose the same handle at the same moment.
                lock (this.connectionWaitHandlesLock)
                {
                    // Every pending Send, SubmitRequest, Subscribe and Unsubscribe wait registers
                    // its handle here. Disposing them on disconnect makes any later Set or WaitOne
                    // on those handles throw ObjectDisposedException, which each of those methods
                    // catches. The list is copied with ToArray so it can be modified during the
                    // loop.
                    foreach (ManualResetEvent waitHandle in connectionWaitHandles.ToArray())
                    {
                        try
                        {
                            waitHandle.Dispose();
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore
                        }
                        connectionWaitHandles.Remove(waitHandle);
                    }
                }
            }
        }

        /// <summary>
        /// Raised on whichever thread reported the fault. That is the caller's thread for Send and
        /// Subscribe, and a messenger thread for channel faults.
        /// </summary>
        protected virtual void OnFaulted(Exception fault)
        {
            // raise
            if (this.Faulted != null)
                this.Faulted(this, fault);
        }

        /// <summary>
        /// Handle connected event from Messenger.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Messenger_Connected(object sender, EventArgs e)
        {
            // hook receipt
            this.Messenger.Receipt += this.Messenger_Receipt;

            // raise
            this.OnConnected();
        }

        /// <summary>
        /// Handle disconnected event from Messenger.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Messenger_Disconnected(object sender, EventArgs e)
        {
            // unhook receipt
            this.Messenger.Receipt -= this.Messenger_Receipt;

            // raise
            this.OnDisconnected();
        }

        /// <summary>
        /// Handle faulted event from Messenger.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Messenger_Faulted(object sender, MessageChannelFaultEventArgs e)
        {
            // raise
            this.OnFaulted(e.Fault);
        }

        /// <summary>
        /// Handle receipt from Messenger.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Messenger_Receipt(object sender, MessageReceiptEventArgs e)
        {
            // check for publish
            if (e.Receipt.Message is PublishedRecordMessage)
            {
                // Handlers run on the thread pool, so RecordPublished may be raised concurrently
                // and in a different order than records arrived.
                Task.Run(() =>
                    {
                        // raise
                        if (this.RecordPublished != null)
                        {
                            // The message is read inside the task from the captured event args, so
                            // the args object must stay valid until the task runs.
                            PublishedRecordMessage publishedRecordMessage = (PublishedRecordMessage)e.Receipt.Message;
                            this.RecordPublished(this, publishedRecordMessage.Record);
                        }
                    })
                    .ContinueWith(t =>
                    {
                        // log exception if occurred
                        if (t.IsFaulted)
                            SYNOLIO.Portable.Message.Log.Exception(t.Exception, $"Exception thrown by {nameof(RecordPublished)} event handler.");
                    });
            }
        }
    }
}
