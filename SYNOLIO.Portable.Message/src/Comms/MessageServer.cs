using System;
using System.Diagnostics;
using System.IO;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Comms
{
    public abstract class MessageServer : MessageEndpoint, IMessageServer
    {
        private IEnvelopeFactory _envelopeFactory;

        /// <summary>
        /// Raised after start has been called and the server has been initialised.
        /// </summary>
        public event EventHandler Started;
        /// <summary>
        /// Raised after stop has been called and the server has been gracefully shutdown.
        /// </summary>
        public event EventHandler Stopped;
        /// <summary>
        /// Raised on a client connection to the server.
        /// </summary>
        public event EventHandler<MessageServerClientEventArgs> ClientConnected;
        /// <summary>
        /// Raised on a client disconnection from the server.
        /// </summary>
        public event EventHandler<MessageServerClientEventArgs> ClientDisconnected;
        /// <summary>
        /// Raised on a client channel fault.
        /// </summary>
        public event EventHandler<MessageServerClientFaultEventArgs> ClientFaulted;

        #region Constructor

        /// <summary>
        /// Constructs the MessageServer.
        /// </summary>
        public MessageServer(IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory) 
            : base(messageCentre)
        {
            if (envelopeFactory == null) { throw new ArgumentNullException("envelopeFactory must have a value"); }
            _envelopeFactory = envelopeFactory;
        }
        #endregion

        #region Methods

        #region abstract methods

        protected abstract void StartAcceptingConnections();
        protected abstract void StopAcceptingConnections();
        #endregion

        public void Start()
        {
            // First Construct the server so we don't start observing the message centre we're about to start
            // accepting connections.
            StartAcceptingConnections();
            Log.Debug("MessageServer.Start(): StartAcceptingConnections complete.");
            // Now hook up the channel opened event handler so we may add it to the server.
            this.MessageCentre.ChannelOpened += MessageCentre_ChannelOpened;
            // And hook up the channel closed event handler so we may remove it from the server.
            this.MessageCentre.ChannelClosed += MessageCentre_ChannelClosed;
            // Fire the event.
            if (this.Started != null) { this.Started(this, new EventArgs()); }
            Log.Debug("MessageServer.Start(): Complete.");
        }

        public void Stop()
        {
            // First stop observing channel open requests, otherwise things will get very complicated.
            this.MessageCentre.ChannelOpened -= MessageCentre_ChannelOpened;
            // Stop accepting new connections
            StopAcceptingConnections();
            // Now close all the channels, by definition this should mean the server stops accepting connections as well seeing as we should only be accepting connections by listening for ChannelOpened events.
            this.MessageCentre.CloseAllChannels();
            Log.Debug("MessageServer.Stop(): CloseAllChannels complete.");
            // Unhook the channel closed event handler cleanly. Although we're about to fire the stop event, this will clean the object up very cleanly.
            this.MessageCentre.ChannelClosed -= MessageCentre_ChannelClosed;
            // Fire the event.
            if (this.Stopped != null) { this.Stopped(this, new EventArgs()); }
        }

        protected override void OnChannelFaulted(object sender, MessageChannelFaultEventArgs e)
        {
            base.OnChannelFaulted(sender, e);
            OnClientFaulted(e.Channel, e.Fault);
        }

        #region Event handlers

        protected virtual void AcceptConnection(string name, Stream inStream, Stream outStream)
        {
            // Create the message server channel
            var messageChannel = new MessageChannel(name, _envelopeFactory, inStream, outStream);
            Log.Debug("MessageServer.AcceptConnection('" + name + "'): Channel constructed.");
            // Open the message channel in the message centre.
            this.MessageCentre.OpenChannel(messageChannel);
            Log.Debug("MessageServer.AcceptConnection('" + name + "'): Channel Open.");
        }

        protected virtual void OnClientConnected(IMessageChannel channel)
        {
            if (this.ClientConnected != null) { this.ClientConnected(this, new MessageServerClientEventArgs(channel)); }
        }

        protected virtual void OnClientDisconnected(IMessageChannel channel)
        {
            if (this.ClientDisconnected != null) { this.ClientDisconnected(this, new MessageServerClientEventArgs(channel)); }        
        }

        protected virtual void OnClientFaulted(IMessageChannel channel, Exception fault)
        {
            if (this.ClientFaulted != null) { this.ClientFaulted(this, new MessageServerClientFaultEventArgs(channel, fault)); }                
        }

        private void MessageCentre_ChannelOpened(object sender, MessageChannelEventArgs e)
        {
            OnClientConnected(e.Channel);
        }

        private void MessageCentre_ChannelClosed(object sender, MessageChannelEventArgs e)
        {
            OnClientDisconnected(e.Channel);
        }

        #endregion

        #endregion
    }

    public class MessageServerClientEventArgs : EventArgs
    {
        public IMessageChannel Channel { get; private set; }

        public MessageServerClientEventArgs(IMessageChannel channel)
        {
            Channel = channel;
        }
    }

    public class MessageServerClientFaultEventArgs : MessageServerClientEventArgs
    {
        public Exception Fault { get; private set; }

        public MessageServerClientFaultEventArgs(IMessageChannel channel, Exception fault)
            : base(channel)
        {
            Fault = fault;
        }
    }
}
