using System;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
	/// <summary>
	/// Provides an implementation of a message subscription server that is configured for the use of the default TopicMessageRouteServer. Any message sent to a topic triggered handler will be forwarded
	/// along the message pipe to all the clients that registered an interest in the topic name, <b>or to any topic that matches a wildcard pattern registered by any client</b>. For example, a topic name 
	/// of "aaa" will be matched by subscriptions for "aaa" or "*".
	/// </summary>
	public abstract class DefaultMessageSubscriptionServer : MessageSubscriptionServer<
			SubscribeMessage, UnsubscribeMessage>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultMessageSubscriptionServer"/> class.
		/// </summary>
		/// <param name="messageCentre">The message centre to which this server is registered.</param>
		/// <param name="envelopeFactory">The envelope factory that will be used to marshal the subscribe and unsubscribe envelopes.</param>
		public DefaultMessageSubscriptionServer(IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory) : base(messageCentre, envelopeFactory)
		{
		}
		
		/// <summary>
		/// Each subscription is keyed by topic, the requesting channel and the envelope type the
		/// request arrived in.
		/// </summary>
		protected override Subscription GetSubscriptionFromSubscribeMessage(SubscribeMessage subscribeMessage, IMessageChannel channel, Type envelopeType)
		{
			return new Subscription(subscribeMessage.Topic, channel, envelopeType);
		}


		/// <summary>
		/// Built with the same fields as on subscribe, so both messages map to a Subscription the
		/// same way.
		/// </summary>
		protected override Subscription GetSubscriptionFromUnsubscribeMessage(UnsubscribeMessage unsubscribeMessage, IMessageChannel channel, Type envelopeType)
		{
			return new Subscription(unsubscribeMessage.Topic, channel, envelopeType);
		}


	}
}
