using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// A bi-directional harness around two network streams (one for inbound data other for outbound) 
    /// through which <see cref="IMessage"/> instances can be sent and acknowledgement received through an <see cref="IEnvelope"/>.
    /// </summary>
    public class MessageChannel : IMessageChannel, IDisposable
    { 
        #region Events

        /// <summary>
        /// This event is raised when a <see cref="IMessage"/> is received from the remote isolate.
        /// </summary>
        public event EventHandler<MessageReceiptEventArgs> Received;

        /// <summary>
        /// This event is raised when an exception is thrown whilst sending/recieving <see cref="IMessage"/>s, heartbeating the channel etc.
        /// </summary>
        public event EventHandler<MessageChannelFaultEventArgs> Faulted;

        /// <summary>
        /// This event is raised whenever the <see cref="MessageChannel"/> is opened.
        /// </summary>
        public event EventHandler<MessageChannelEventArgs> Opened;

        /// <summary>
        /// This event is raised whenever the <see cref="MessageChannel"/> is closed.
        /// </summary>
        public event EventHandler<MessageChannelEventArgs> Closed;
        
        #endregion

        /// <summary>
        /// A sentinel value for a keep alive
        /// </summary>
        public const byte KeepAliveByte = 0x07; // BELL .. ping!

        /// <summary>
        /// A sentinel value for a keep alive acknowledgement
        /// </summary>
        public const byte KeepAliveAckByte = 0x06; // ACKNOWLEDGE .. pong!

        /// <summary>
        /// A sentinel value which denotes end of transmission of <see cref="IEnvelope"/>s ... this channel should now be disconnected.
        /// </summary>
        public const byte EndOfTransmissionByte = 0x04; //END OF TRANSMISSION

        /// <summary>
        /// Stopped, restarted and disposed here; its two timeout events drive the ping and the
        /// fault on a missing acknowledgement.
        /// </summary>
        private readonly KeepAliveTimer keepAliveTimer; //< Controls keep alive
        /// <summary>
        /// Replaced with a fresh one-byte array on every hook, so only the first byte of each
        /// envelope or control byte passes through it.
        /// </summary>
        private byte[] buffer; //< A single byte buffer used by the current read operation
        private readonly IEnvelopeFactory _envelopeFactory; //< Responsible for envelope creation from inbound data
        /// <summary>
        /// Stays non-null while an envelope is only partly read, so the next data byte resumes that
        /// envelope rather than starting a new one.
        /// </summary>
        private IEnvelope currentEnvelope;  //< The current envelope being read
        /// <summary>
        /// Serialises writes so envelopes, pings, acknowledgements and end-of-transmission bytes
        /// never interleave on the outbound stream.
        /// </summary>
        private readonly object _sendLock = new object();
        /// <summary>
        /// Held by the read callback, Send, KeepAliveSend, SendEndOfTransmission and Dispose, so
        /// the streams are not disposed in the middle of a read or write.
        /// </summary>
        private readonly object _disposingLock = new object(); 
        private volatile bool _isDisposed;
        /// <summary>
        /// Set only by PrepareToClose and cleared by Open; when set, a zero-byte read or a read
        /// exception counts as an orderly close rather than a fault.
        /// </summary>
        private volatile bool _isEndOfTransmissionNotified; // Denotes whether stream was closed by consumer or remote host       
        private volatile bool _isEnvelopHookReady;

        /// <summary>
        /// Creates a new instance of <see cref="MessageChannel"/> with the supplied attributes;
        /// </summary>
        /// <param name="envelopeFactory">The envelope factory to be used to create envelopes from the inbound stream data</param>
        /// <param name="name">The name of this channel (for debugging/logging purposes).</param>
        /// <param name="channelStream">The stream through which channel data will flow.</param>
        public MessageChannel(string name, IEnvelopeFactory envelopeFactory, Stream channelStream)
            : this(name, envelopeFactory, channelStream, channelStream)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="MessageChannel"/> with the supplied attributes;
        /// </summary>
        /// <param name="envelopeFactory">The envelope factory to be used to create envelopes from the inbound stream data</param>
        /// <param name="name">The name of this channel (for debugging/logging purposes).</param>
        /// <param name="inboundStream">The stream through which incoming <see cref="Envelope"/> data shall flow.</param>
        /// <param name="outboundStream">The stream through which outgoing <see cref="Envelope"/> data shall flow.</param>
        /// <param name="keepAliveInterval">Keep alive is used to determine the health of the channel. It should never be longer than the server allows otherwise the connection may be terminated.
        /// This allows the caller to specify this MessageChannel's keep alive interval. Default is no keep alive.</param>
        public MessageChannel(string name, IEnvelopeFactory envelopeFactory, Stream inboundStream, Stream outboundStream, TimeSpan? keepAliveInterval = null)
        {
            // Every argument is checked before any field is set, so a failed construction never
            // hooks the keep-alive timer events.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("name must have a value");

            if (envelopeFactory == null)
                throw new ArgumentNullException("envelopeFactory must have a value");

            if (inboundStream == null)
                throw new ArgumentNullException("inboundStream must have a value");

            if (outboundStream == null)
                throw new ArgumentNullException("outboundStream must have a value");

            this.Name = name;
            this._envelopeFactory = envelopeFactory;
            this.InboundStream = inboundStream;
            this.OutboundStream = outboundStream;

            // The timer handlers are attached before SetKeepAliveInterval, so they are already in
            // place whenever the timer is started.
            this.keepAliveTimer = new KeepAliveTimer();
            this.keepAliveTimer.KeepAliveTimedout += KeepAliveTimer_KeepAliveTimedout;
            this.keepAliveTimer.KeepAliveAcknowledgementTimedout += KeepAliveTimer_KeepAliveAcknowledgementTimedout;

            // IsOpen is still false at this point, so this only configures the timer and never
            // starts it.
            SetKeepAliveInterval(keepAliveInterval);
        }

        /// <summary>
        /// Indicates the disposed status of this Message Channel
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
            protected set { _isDisposed = value; }
        }

        /// <summary>
        /// Gets the name of this channel
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this channel is Open
        /// </summary>
        public bool IsOpen
        {
            get;
            private set;
        }

        /// <summary>
        /// Keep alive ensures that the remote host will not disconnect due to an inactive connection. Some may not accept values below a certain timespan (i.e. 55 seconds in the case of a proxy!).
        /// The channel will always wait for twice the keep alive timeout to receive a KEEP ALIVE ACKNOWLEDGEMENT (i.e. twice for a response).
        /// </summary>
        public TimeSpan? KeepAliveInterval
        {
            get;
            private set;
        }

        /// <summary>
        /// The network stream on which <see cref="IEnvelope"/>s are received.
        /// </summary>
        protected Stream InboundStream
        {
            get;
            private set;
        }

        /// <summary>
        /// The network stream on which <see cref="IEnvelope"/>s are sent.
        /// </summary>
        protected Stream OutboundStream
        {
            get;
            private set;
        }

        #region Public Methods

        /// <summary>
        /// Opens this channel 
        /// </summary>
        public void Open()
        {
            // Reset the EndOfTransmission flag
            this._isEndOfTransmissionNotified = false;

            // Start the envelop hook
            SetEnvelopeHook();

            // Notify we have Opened
            OnOpened();

            // If we have a keep alive interval then start the timer
            if (KeepAliveInterval.HasValue)
                KeepAliveStart();
        }

        /// <summary>
        /// Sets the keep alive interval, restarting keep alive monitoring if the channel is already open
        /// </summary>
        /// <param name="keepAliveInterval"></param>
        public void SetKeepAliveInterval(TimeSpan? keepAliveInterval)
        {
            try
            {
                // The timer is stopped first, so a null interval turns keep alive off entirely.
                this.keepAliveTimer.Stop();

                this.KeepAliveInterval = keepAliveInterval;

                if (keepAliveInterval.HasValue)
                {
                    keepAliveTimer.SetKeepAliveTimeout(KeepAliveInterval.Value);
                    // For example, a 30 second interval gives a 60 second acknowledgement timeout,
                    // which leaves room for one missed ping.
                    keepAliveTimer.SetTimeout(KeepAliveInterval.Value + KeepAliveInterval.Value); // Twice only so we allow for one retry

                    // Restart the timer if the connection is already in an open state 
                    // IOW, the Open() method has already been called
                    if(IsOpen)
                        this.keepAliveTimer.Start(); 
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the constructor and callers never see an
                // exception from here.
                Log.Exception(ex, "SetKeepAliveInterval: exception",  LogEntryLevel.Error);
            }
        }

        /// <summary>
        /// Closes this message channel
        /// </summary>
        public void Close()
        {
            // Stop the keep alive timer
            KeepAliveStop();

            // If channel is currently open send an EndOfTransmission byte to close
            // the channel with our peer in a controlled fashion
            if (IsOpen)
                this.SendEndOfTransmission();

            // Notify we are closed - we are still allowed to receive messages but we cant send anymore till 
            // we call Open() again .. hounestly!
            OnClosed();
        }

        /// <summary>
        /// Handles the receipt of a keep alive from the remote isolate by responding with an acknowledgement.
        /// </summary>
        protected virtual void OnKeepAliveReceived()
        {
            this.KeepAliveRespond();
        }

        /// <summary>
        /// Handles the receipt of a keep alive acknowledgement by restarting the keep alive timer.
        /// </summary>
        protected virtual void OnKeepAliveAckReceived()
        {
            this.keepAliveTimer.Restart();
        }

        /// <summary>
        /// Handles the receipt of the remote isolates "EndOfTransmissionByte" byte.
        /// - This denotes the remote isolate is informing us they are about to Close their channel
        /// - This isolate will not receive anymore envelopes from the remote isolate.
        /// - They have informed this isolate that they will also no longer be sending/receiving envelopes.
        /// </summary>
        protected virtual void OnEndOfTransmissionByteReceived()
        {
            this.PrepareToClose();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starts the receipt process of <see cref="IEnvelope"/>s from the inbound network stream
        /// </summary>
        private void SetEnvelopeHook()
        {
            if(_isEnvelopHookReady)
                Log.Warning("SetEnvelopeHook: Invoked whilst Hook already Ready.");

            // Construct a buffer w/just ONE byte - we will use this byte to make a decision
            // as to how to handle the following network envelope data
            this.buffer = new byte[1];

            // Passing the stream as the state lets the callback call EndRead on the same stream.
            this.InboundStream.BeginRead(this.buffer, 0, 1, OnEnvelopeDataArrived, this.InboundStream);

            Log.Debug("MessageChannel: Envelope Hook Ready.");
            // Set only after BeginRead returns; a callback that completes synchronously may clear
            // it first, and this line then leaves it true.
            _isEnvelopHookReady = true;
        }

        /// <summary>
        /// Invoked when new envelope (or possible control byte) data is available from the inbound network stream
        /// </summary>
        /// <param name="asyncResult"></param>
        private void OnEnvelopeDataArrived(IAsyncResult asyncResult)
        {
            Log.Debug("MessageChannel: New Envelope Arrived. Waiting for access...");

            // The read has completed, so no read is pending until SetEnvelopeHook runs again.
            _isEnvelopHookReady = false;

            // Restart the keep alive timer - each time we receive data the remote server knows we are alive
            this.keepAliveTimer.Restart(); 

            Exception fault = null;
            var isStreamClosed = false;
            
            lock (_disposingLock)
            {
                if (!this.IsDisposed)
                {
                    try
                    {
                        var read = ((Stream)asyncResult.AsyncState).EndRead(asyncResult);
                        if (read == 0)
                        {   // A zero byte read indicates that this channel should be Closed

                            // A peer that sent end of transmission then closing the stream is the
                            // expected orderly shutdown.
                            if (_isEndOfTransmissionNotified)                            
                            {
                                Log.Debug("MessageChannel: New Envelope Arrived is empty following End of Transmission having been notified. Stream has now been has now been closed.");
                                isStreamClosed = true;
                            }
                            else if (IsOpen)
                            {
                                // No hook is set again on this branch, so the channel is
                                // faulted rather than left open without a reader.
                                Log.Warning("MessageChannel: New Envelope Arrived is empty but this channel still believes stream should be open so was unexpectedly closed by other side.");
                                // Dont treat this as a closed operation
                                fault = new IOException("Stream was unexpectedly closed by the remote host.");
                            }
                            else
                            {
                                Log.Debug("MessageChannel: New Envelope Arrived is empty as this channel has closed.");
                            }
                        }
                        else if (read != 1)
                        {
                            // Only 0 or 1 can come back, because exactly 1 byte is requested.
                            throw new IOException(string.Format("Data read from stream is invalid.  Expected to read 1 investigatory byte but read {0}", read));
                        }
                        else
                        {
                            if (buffer == null || buffer.Length != 1)
                                throw new IOException(
                                    string.Format(
                                        "Read buffer does not contain expected data, expected {0} bytes but buffer contains {1}", read,
                                        buffer == null ? 0 : buffer.Length));

                            // Determine how to interpret the single byte we read!
                            ProcessEnvelope(buffer[0]);

                            // Set the envelope hook again
                            SetEnvelopeHook();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, from EndRead or from a handler, becomes a close after end
                        // of transmission, is dropped after disposal, and otherwise becomes a
                        // fault.
                        if (_isEndOfTransmissionNotified)
                            isStreamClosed = true;
                        else if (!IsDisposed)
                            fault = ex;
                    }
                }
            }

            // Notify about faulting or closure outside lock as anything I hear will not
            // cause deadlock but invoking event handlers within lock may result in deadlock.
            if (isStreamClosed)
                OnClosed();

            // If fault is set, isStreamClosed is false, so at most one of Closed and Faulted is
            // raised per callback.
            if (fault != null)
                OnFaulted(fault);
        }

        /// <summary>
        /// Invoked when a new <see cref="IEnvelope"/> has been received from the network
        /// </summary>
        private void OnEnvelopeReady(IEnvelope envelope)
        {
            // The format string uses {1} and {2}, so the channel name passed as {0} is not
            // printed.
            Log.Debug("MessageChannel.OnNewEnvelopeReady(): Envelope {1} with {2} message.", this.Name, envelope.GetType(), envelope.Message.GetType());

            if (Received != null)
            {
                // Create a message receipt
                MessageReceipt receipt = null;
                
                try
                {
                    receipt = new MessageReceipt(this, envelope.GetType(), envelope.Message);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, string.Format("MessageChannel.OnNewEnvelopeReady(): {0} - Exception thrown constructing MessageReceipt for {1} with {2}", this.Name, envelope.GetType(), envelope.Message.GetType()), LogEntryLevel.Error);
                    // A receipt that cannot be built is logged and dropped, and Received is not
                    // raised for it.
                    return; // Cant continue constructing the receipt to advertise is broken
                }

                // Invoke received handler
                try
                {
                    // Exceptions from the handlers are logged and swallowed, so they never fault
                    // the channel.
                    Received(this, new MessageReceiptEventArgs(receipt));
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, string.Format("MessageChannel.OnNewEnvelopeReady(): {0} - Exception thrown by Received event handler for {1} with {2}", this.Name, envelope.GetType(), envelope.Message.GetType()), LogEntryLevel.Error);
                }
            }
            else
            {
                Log.Warning("MessageChannel.OnNewEnvelopeReady(): {0} - Envelope received but no event handler registered to Received event.", this.Name);
            }
        }

        /// <summary>
        /// Notify this message channel has suffered a fault
        /// </summary>
        /// <param name="fault"></param>
        private void OnFaulted(Exception fault)
        {
            // If we dont know we just faulted we cant notify external bodies
            this.IsOpen = false;

            // Ship the event notifying we have been faulted ...
            if (Faulted != null)
            {
                // Handlers run on the thread that found the fault: the read callback, a send, or a
                // timer.
                Faulted(this, new MessageChannelFaultEventArgs(this, fault));
            }
        }

        /// <summary>
        /// Notify this message channel has opened
        /// </summary>
        private void OnOpened()
        {
            // IsOpen is set before Opened is raised, so handlers already see an open channel.
            this.IsOpen = true;

            // Ship the event notifying we have been Opened ...
            if (Opened != null)
            {
                Opened(this, new MessageChannelEventArgs(this));
            }
        }

        /// <summary>
        /// Notify this message channel has closed
        /// </summary>
        private void OnClosed()
        {
            this.IsOpen = false;

            // Ship the event notifying we have been closed ...
            if (Closed != null)
            {
                Closed(this, new MessageChannelEventArgs(this));
            }
        }

        /// <summary>
        /// Process the first byte received and determine if we should parse an incoming <see cref="IEnvelope"/> or if it's a
        /// control byte of which there are currently only two roles:
        /// 1) The remote host indicates they are going to send an <see cref="EndOfTransmissionByte"/>
        /// 2) The remote host wants to send a KEEP ALIVE or acknowledge a KEEP ALIVE
        /// </summary>
        /// <param name="firstByte"></param>
        private void ProcessEnvelope(byte firstByte)
        {
            // Control bytes are checked before the envelope factory is asked, so none of the three
            // values can start an envelope.
            if (firstByte == EndOfTransmissionByte)
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): EndOfTransmissionByte received. Preparing for disconnection.");
                this.OnEndOfTransmissionByteReceived();
                return;
            }
            
            if (firstByte == KeepAliveByte)
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): KeepAliveByte received. Responding with KeepAliveAckByte.");
                this.OnKeepAliveReceived();
                return;
            }

            if (firstByte == KeepAliveAckByte)
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): KeepAliveAckByte received.");
                this.OnKeepAliveAckReceived();
                return;
            }
            
            bool isEnvelopeInitialised = false;

            if (currentEnvelope == null)
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): First byte '0x{0:X2}' of message received. Initialising envelope from network stream.", firstByte);
                // The first byte selects the envelope type, and InitialiseFromStream receives it
                // too so it can be part of the envelope.
                currentEnvelope = _envelopeFactory.Create(firstByte);

                Log.Debug("MessageChannel.ProcessEnvelope(): Envelope factory has constructed a '" + currentEnvelope.GetType().FullName + "' envelope.");

                isEnvelopeInitialised = currentEnvelope.InitialiseFromStream(firstByte, InboundStream);
            }
            else
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): Envelope already started - resuming envelope initialisation from network stream.");
                // The byte just read is handed on first, as it is part of the envelope.
                isEnvelopeInitialised = currentEnvelope.ResumeInitialiseFromStream(new MemoryStream(new[] { firstByte }))
                    || currentEnvelope.ResumeInitialiseFromStream(InboundStream);
            }

            if (!isEnvelopeInitialised)
            {
                Log.Debug("MessageChannel.ProcessEnvelope(): {0} - Envelope incomplete - waiting for more data.", this.Name);
                // currentEnvelope is kept so that the next arriving byte resumes it.
                return;
            }

            Log.Debug("MessageChannel.ProcessEnvelope(): {0} - Envelope initialised.", this.Name);

            var envelope = currentEnvelope;
            // Cleared before the handoff, so the next first byte begins a new envelope.
            currentEnvelope = null;

            Log.Debug("MessageChannel.ProcessEnvelope(): {0} - Read {1} with {2}. OnNewEnvelopeReady should be called soon to handle.", this.Name, envelope.GetType(), envelope.Message.GetType());

            // Invoked notifying a new envelope is ready ALWAYS on a different thread, we dont want any handler's to hold this thread 
            Task.Factory.StartNew(() =>
            {
                // Runs on a pool task, so Received handlers never delay the read loop and may run
                // alongside it.
                OnEnvelopeReady(envelope);
                Log.Debug("MessageChannel.ProcessEnvelope(): {0} - Completed {1} with {2}", this.Name, envelope.GetType(), envelope.Message.GetType());
            });            
        }

        /// <summary>
        /// Send the supplied <see cref="IMessage"/> to the remote isolate
        /// </summary>
        public void Send<TEnvelope>(IMessage message) where TEnvelope : IEnvelope
        {
            Log.Debug("MessageChannel.Send: '" + message.GetType().FullName + "' Message. Waiting for lock...");

            var timer = Stopwatch.StartNew();

            // Create and Encode run before any lock is taken, so slow encoding does not block
            // other senders or pings.
            var envelope = (IEnvelope)_envelopeFactory.Create<TEnvelope>(message);

            timer.Stop();
            Log.Debug("MessageChannel.Send: Envelope created for '" + message.GetType().FullName + "' Message wrapped in '" + typeof(TEnvelope).FullName + "' Envelope in " + timer.ElapsedMilliseconds + "ms.");
            timer.Restart();

            var data = envelope.Encode();

            timer.Stop();
            Log.Debug("MessageChannel.Send: Envelope encoded for '" + message.GetType().FullName + "' Message wrapped in '" + typeof(TEnvelope).FullName + "' Envelope in " + timer.ElapsedMilliseconds + "ms.");
            timer.Restart();

            lock (_sendLock)
            {
                lock (_disposingLock)
                {
                    timer.Stop();
                    Log.Debug("MessageChannel.Send: '" + message.GetType().FullName + "' Message. Lock obtained in " + timer.ElapsedMilliseconds + "ms.");

                    // The ping timer is stopped while the write runs, so a ping cannot fire part
                    // way through an envelope.
                    this.KeepAliveStop();

                    // A closed channel is checked before a disposed one; Dispose sets IsOpen to
                    // false, so a disposed channel throws InvalidOperationException here too.
                    if (!IsOpen)
                        throw new InvalidOperationException("Cannot Send whilst channel is not Open");

                    if (IsDisposed)
                        throw new ObjectDisposedException(GetType().FullName);

                    timer.Restart();

                    // Write the entire envelope structure to the network in one attempt
                    try
                    {
                        // A write failure raises Faulted and does not throw, so the caller cannot
                        // tell a failed send from one that worked.
                        OutboundStream.Write(data, 0, data.Length);
                        OutboundStream.Flush();
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex, "MessageChannel.Send: '" + message.GetType().FullName + "' Message wrapped in '" + typeof(TEnvelope).FullName + "' Envelope - Exception during send.", LogEntryLevel.Error);
                        OnFaulted(ex);
                    }

                    timer.Stop();
                    Log.Debug("MessageChannel.Send: '" + message.GetType().FullName + "' Message output to stream in " + timer.ElapsedMilliseconds + "ms.");
                    timer.Restart();

                    // KeepAliveStart does nothing once the channel is not open, so a fault in the
                    // write above leaves the timer stopped.
                    this.KeepAliveStart();

                    timer.Stop();
                    Log.Debug("MessageChannel.Send: '" + message.GetType().FullName + "'. Keep Alive restarted in " + timer.ElapsedMilliseconds + "ms.");
                }
            }

            Log.Debug("MessageChannel.Send: '" + message.GetType().FullName + "' Message wrapped in '" + typeof(TEnvelope).FullName + "' Envelope - Send complete.");
        }

        /// <summary>
        /// Disposes of this message channel and its streams
        /// </summary>
        public void Dispose()
        {
            // Cleared before the lock is taken, so senders that are waiting see a closed channel
            // as soon as they get the lock.
            IsOpen = false;

            lock (_disposingLock)
            {
                keepAliveTimer.Dispose();

                try
                {
                    // Both streams are disposed even when they are the same instance, which the
                    // single-stream constructor creates.
                    if (InboundStream != null)
                        InboundStream.Dispose();

                    if (OutboundStream != null)
                        OutboundStream.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "Exception thrown disposing of streams.", LogEntryLevel.Error);
                }

                // A pending read callback that runs after this sees IsDisposed and skips EndRead
                // and any fault.
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Stops heartbeat monitoring
        /// </summary>
        private void KeepAliveStop()
        {
            // The log measures how long Stop took.
            var timer = new Stopwatch();
            timer.Start();
            this.keepAliveTimer.Stop();
            Log.Debug("MessageChannel.KeepAliveStop: Complete in " + timer.ElapsedMilliseconds + "ms.");
        }

        /// <summary>
        /// Starts heartbeat monitoring
        /// </summary>
        private void KeepAliveStart()
        {
            // The interval is checked before IsOpen, so a null interval only logs that keep alive
            // is disabled.
            if (KeepAliveInterval.HasValue)
            {
                // No reason to heartbeat whilst the channel is not Open
                // Open() will Start heartbeat monitoring if required on opening!
                if (!IsOpen)
                    return;
                
                Log.Debug("MessageChannel.KeepAliveStart: Activated");
                this.keepAliveTimer.Start();
            }
            else
                Log.Debug("MessageChannel.KeepAliveStart: Disabled");
        }

        /// <summary>
        /// Sends a single ping byte; the timer then waits for an acknowledgement, and
        /// OnKeepAliveAckReceived restarts it.
        /// </summary>
        private void KeepAliveSend()
        {            
            lock (_sendLock)
            {
                lock (_disposingLock)
                {
                    // If the channel has been disposed there is no point continuing to trying to send a heartbeat
                    if (!IsOpen)
                        return;

                    try
                    {
                        OutboundStream.WriteByte(KeepAliveByte);
                    }
                    catch (Exception ex)
                    {
                        OnFaulted(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the read callback thread, which holds the disposing lock, and takes only the
        /// send lock, so the usual send lock then disposing lock order still holds.
        /// </summary>
        private void KeepAliveRespond()
        {
            // If the channel has been disposed there is no point continuing to trying to send a heartbeat
            if (!IsOpen)
                return;

            lock (_sendLock)
            {
                try
                {
                    // Failures are ignored, because the acknowledgement timer on the peer's side
                    // reports a dead link.
                    OutboundStream.WriteByte(KeepAliveAckByte);
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// IsOpen is left unchanged, so a later zero-byte read or exception is treated as a close
        /// and not as a fault.
        /// </summary>
        private void PrepareToClose()
        {
            this._isEndOfTransmissionNotified = true;

            this.KeepAliveStop();

            // Dont change the IsOpen status - We have been closed, by force not design we can keep receiving but we shouldnt start processing our own send queue or try to send
        }

        /// <summary>
        /// Send an <see cref="EndOfTransmissionByte"/> to the remote isolate.
        /// This gives the remote isolate a chance to gracefully close its channel
        /// having been notified that we have closed our end and wont be receiving anymore envelopes.
        /// </summary>
        private void SendEndOfTransmission()
        {
            // No point sending anything whilst the channel is not Open
            if (!IsOpen)
                return;

            lock (_sendLock)
            {
                lock (_disposingLock)
                {
                    try
                    {
                        // Errors are swallowed, so Close always goes on to raise Closed.
                        OutboundStream.WriteByte(EndOfTransmissionByte);
                    }
                    catch (Exception)
                    {
                        // Failures here are expected during normal operation i.e. when the connection has already been killed
                    }
                }
            }
        }

        #endregion

        #region Timer Handlers

        void KeepAliveTimer_KeepAliveTimedout(object sender, EventArgs e)
        {
            Log.Trace("MessageChannel.KeepAliveTimer_KeepAliveTimedout: Invoked.");
            this.KeepAliveSend();
        }

        /// <summary>
        /// This fires once the doubled interval passes with no inbound byte and no acknowledgement.
        /// </summary>
        void KeepAliveTimer_KeepAliveAcknowledgementTimedout(object sender, EventArgs e)
        {
            Log.Trace("MessageChannel.KeepAliveTimer_KeepAliveAcknowledgementTimedout: Invoked.");

            if (!IsOpen)
            {
                Log.Warning("MessageChannel.KeepAliveTimer_KeepAliveAcknowledgementTimedout: MessageChannel no longer open.");
                return;
            }

            OnFaulted(new TimeoutException("Keep Alive was not acknowledged within timespan permitted '" + keepAliveTimer.KeepAliveAcknowledgementTimeout.ToString("G") + "'"));
        }
        #endregion
    }
}
