using System;
using System.Linq;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Comms
{
	/// <summary>
	/// Implements all generic code for handling the message-centre code needed for both the generic <see cref="IMessageClient"/> interface and the specific implementation of an <see cref="IMessageChannel"/>.
	/// </summary>
	public abstract class MessageClient : MessageEndpoint, IMessageClient
	{
		private IMessageChannel _channel;
		private bool isDisconnectInProgress;

		/// <summary>
		/// Creates the message channel used to connect to the server end-point.
		/// </summary>
		/// <returns>The channel to be opened.</returns>
		protected abstract IMessageChannel CreateMessageChannel();

		/// <summary>
		/// Kills the underlying connection to the server end-point.
		/// </summary>
		protected abstract void KillConnection();

		/// <summary>
		/// Triggered when the client has connected to the endpoint to which it was supposed to connect.
		/// </summary>
		public event EventHandler Connected;

		/// <summary>
		/// Triggered when the client has disconnected from the connected endpoint for any reason.
		/// </summary>
		public event EventHandler Disconnected;

		/// <summary>
		/// Triggered when the client has detected that the channel has faulted for any reason.
		/// </summary>
		public event EventHandler<MessageChannelFaultEventArgs> Faulted;

		/// <summary>
		/// Gets a value indicating whether this client is connected or not.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this client is connected otherwise, <c>false</c>.
		/// </value>
		public bool IsConnected { get; protected set;}

		/// <summary>
		/// Gets a value indicating whether this instance has faulted.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is faulted; otherwise, <c>false</c>.
		/// </value>
		public bool IsFaulted { get; protected set; }

		/// <summary>
		/// Gets a value indicating whether the currently executing disconnect request was initiated by the user, within a call to <see cref="Disconnect()"/>.
		/// </summary>
		protected bool IsDisconnectUserRequested { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageClient"/> class.
		/// </summary>
		/// <param name="messageCentre">The message centre whose message-processing loop provides message-centre activity.</param>
		public MessageClient(IMessageCentre messageCentre) : base(messageCentre)
		{
		}

		/// <summary>
		/// Handles the <see cref="Connected"/> event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void OnConnected(object sender, EventArgs e)
		{
			// Raised with this client as sender, whatever sender was passed in.
			if (Connected != null)
				Connected(this, e);
		}

		/// <summary>
		/// Handles the <see cref="Disconnected"/> event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void OnDisconnected(object sender, EventArgs e)
		{
			if (Disconnected != null)
				Disconnected(this, e);
		}

		/// <summary>
		/// Intercepts a channel faulted event.
		/// </summary>
		/// <param name="sender">The message channel that has faulted.</param>
		/// <param name="e">The exception that was raised indicating the fault. See <see cref="MessageChannelFaultEventArgs.Fault"/>.</param>
		protected override void OnChannelFaulted(object sender, MessageChannelFaultEventArgs e)
		{
			// The base handling runs before this client marks itself faulted and raises its own
			// event.
			base.OnChannelFaulted(sender, e);

			// Register the fault
			IsFaulted = true;

			if (Faulted != null)
				Faulted(this, e);
		}

		protected override void OnChannelClosed(object sender, MessageChannelEventArgs e)
		{
			base.OnChannelClosed(sender, e);

			// It's possible that a channel has been closed in which the IO exceptions just stop without the actual channel firing
			// the faulted event. This can happen when the client-channel or server-channel is killed. It can also happen
			// when the server=channel is closed when the server was shutting down.
			//
			// To handle this, just in case the fault event was not fired, we detect the close event also.
			// We only treat this as a fault if we're not currently processing a deliberate user disconnect action.
			if (!IsDisconnectUserRequested && !IsFaulted)
			{
				// Set before raising the event, so any further close of the same connection skips
				// this block and Faulted is raised at most once.
				IsFaulted = true;

				if(Faulted!= null)
				{
					// No fault exception exists here, so this one is made up to tell handlers the
					// stream ended from the server side.
					Faulted(this, new MessageChannelFaultEventArgs(e.Channel, new System.IO.EndOfStreamException("Server disconnected this client. It may be shutting down.")));
				}
			}

			// A close that this client did not start is turned into a full disconnect, so
			// IsConnected drops and Disconnected is raised.
			if (!isDisconnectInProgress)
			{
				Disconnect(false);
			}
		}

		/// <summary>
		/// Initiates a connect operation that results in a connection with the server end-point.
		/// </summary>
		public virtual void Connect()
		{
			Log.Debug("MessageClient.Connect: Invoked.");

			// IsConnected only becomes true in _channel_Opened, after the channel opens.
			if (IsConnected)
			{
				Log.Debug("MessageClient.Connect: Already connected, so doing nothing.");
				return;
			}

			Log.Debug("MessageClient.Connect: Creating channel.");
			_channel = CreateMessageChannel();

			if (_channel == null)
			{ 
				throw new NullReferenceException("CreateMessageChannel() did not return a channel object");
			}

			_channel.Opened += _channel_Opened;
			MessageCentre.OpenChannel(_channel);
		}

		/// <summary>
		/// Initiates a disconnect operation by ensuring that all open client-side channels are closed.
		/// </summary>
		public virtual void Disconnect()
		{
			Log.Debug("MessageClient.Disconnect: Invoked.");
			Disconnect(true);
		}

		/// <summary>
		/// Initiates the actual disconnect process, optionally storing that this is a user-requested disconnect.
		/// </summary>
		/// <param name="isUserRequested">if set to <c>true</c> notes that this disconnect was initiated by the user, by a call to Disconnect().</param>
		protected virtual void Disconnect(bool isUserRequested)
		{
			if (!IsConnected)
			{
				Log.Debug("MessageClient.Disconnect: Already not connected, so doing nothing.");
				return;
			}

			// Set before the channels close, because closing raises OnChannelClosed, which reads
			// this flag to decide whether the close counts as a fault.
			IsDisconnectUserRequested = isUserRequested;

			// We need to handle the fact that closing the channel below will result in an exception as it closes
			// the client-network connection, causing its read operations to fault (current behaviour).
			// To hack around this behaviour, we store whether we are in disconnect mode and don't bother
			// blowing up stuff when we're doing this if this fault is entirely expected.
			isDisconnectInProgress = true;
			// Closing the channels raises OnChannelClosed on this client. isDisconnectInProgress
			// stops that handler from calling Disconnect again while this call is running.
			MessageCentre.CloseAllChannels(false);
			KillConnection();
			// Cleared only after the connection is killed, so the guard at the top keeps any
			// nested Disconnect call a no-op until then.
			IsConnected = false;
			isDisconnectInProgress = false;

			OnDisconnected(this, new EventArgs());

			// Cleared only after the Disconnected handlers have run, so they can still read
			// whether the user asked for this disconnect.
			IsDisconnectUserRequested = false;
		}

		/// <summary>
		/// Sends the specified message to the connected server, using the specified envelope type.
		/// </summary>
		/// <typeparam name="TEnvelope">The type of the envelope type used to encapsulate the message. Must implement IEnvelope.</typeparam>
		/// <param name="message">The message to be sent. Must be a class that implements IMessage.</param>
		/// <exception cref="IOException">Thrown if the client is not connected.</exception>
		public virtual void Send<TEnvelope>(IMessage message) where TEnvelope : IEnvelope
		{
			Log.Debug("MessageClient.Send: Invoked for '" + message.GetType().FullName + "' message in '" + typeof(TEnvelope).FullName + "' envelope.");

			if (!IsConnected)
				throw new System.IO.IOException("The communications channel is not connected");

			MessageCentre.Send<TEnvelope>(_channel.Name, message);
		}

		/// <summary>
		/// Sends the specified message to the connected server, using the specified envelope type.
		/// </summary>
		/// <typeparam name="TEnvelope">The type of the envelope type used to encapsulate the message. Must implement IEnvelope.</typeparam>
		/// <param name="args">The <see cref="IMessageClientSendArgs"/> object that encapsulates the message to be sent and any delivery event callbacks.</param>
		/// <exception cref="IOException">Thrown if the client is not connected.</exception>
		public void Send<TEnvelope>(IMessageClientSendArgs args) where TEnvelope : IEnvelope
		{
			Log.Debug("MessageClient.Send: Invoked with IMessageClientSendArgs for '" + args.Message.GetType().FullName + "' message in '" + typeof(TEnvelope).FullName + "' envelope.");

			if (!IsConnected)
				throw new System.IO.IOException("The communications channel is not connected");

			MessageCentre.Send<TEnvelope>(_channel.Name, args.Message, args.OnDeliveryAcknowledged, args.OnDeliveryComplete, args.OnDeliveryFailed);
		}

		public void SendWithRetry<TEnvelope>(IMessageClientSendArgs args, int maxAttempts) where TEnvelope : IEnvelope
		{
			Log.Debug("MessageClient.SendWithRetry: Invoked with IMessageClientSendArgs for '" + args.Message.GetType().FullName + "' message in '" + typeof(TEnvelope).FullName + "' envelope with maxAttempts=" + maxAttempts + ".");

			this.SendWithRetry<TEnvelope>(args, 0, maxAttempts);
		}

		/// <summary>
		/// Each attempt sends afresh with a new failure handler; attemptCount is incremented first,
		/// so it counts from 1. With maxAttempts=3, failures of attempts 1 and 2 resend, and only
		/// the failure of attempt 3 reaches args.OnDeliveryFailed. A maxAttempts of 0 or 1 gives a
		/// single attempt.
		/// </summary>
		private void SendWithRetry<TEnvelope>(IMessageClientSendArgs args, int attemptCount, int maxAttempts) where TEnvelope : IEnvelope
		{
			attemptCount++;
			// Takes the place of args.OnDeliveryFailed for this attempt, so the caller hears of a
			// failure once, after the last attempt or once the client is no longer connected, while
			// acknowledged and complete callbacks pass straight through.
			EventHandler<MessageTransferFailureEventArgs> retryHandler = (s, e) =>
			{
				Log.Exception(e.Fault, "SendWithRetry attempt " + attemptCount + "/" + maxAttempts + " threw exception.", LogEntryLevel.Error);
				if (attemptCount < maxAttempts && IsConnected)
					this.SendWithRetry<TEnvelope>(args, attemptCount, maxAttempts);
				else if (args.OnDeliveryFailed != null)
					args.OnDeliveryFailed(s, e);
			};
			if (!IsConnected)
				throw new System.IO.IOException("The communications channel is not connected");

			MessageCentre.Send<TEnvelope>(_channel.Name, args.Message, args.OnDeliveryAcknowledged, args.OnDeliveryComplete, retryHandler);

		}

		/// <summary>
		/// Handles the Opened event of the _channel message channel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MessageChannelEventArgs"/> instance containing the event data.</param>
		private void _channel_Opened(object sender, MessageChannelEventArgs e)
		{
			// Detached on first open, so the handler runs once per channel. Each Connect
			// subscribes on the new channel it creates.
			_channel.Opened -= _channel_Opened;

			IsConnected = true;
			// Clears the previous connection's fault, so a close on the new connection can be
			// reported as a fault again.
			IsFaulted = false;

			OnConnected(this, new EventArgs());

			Log.Debug("MessageClient: Channel '" + e.Channel.Name + "' open.");
		}
	}
}
