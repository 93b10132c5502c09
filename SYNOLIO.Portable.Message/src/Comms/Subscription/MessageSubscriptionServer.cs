/*
 * Turns a message server into a topic publish/subscribe hub. OnReceipt intercepts subscribe and
 * unsubscribe messages, and the abstract factory methods turn them into Subscription objects.
 * These are recorded in, or removed from, two maps kept in step under one lock: one keyed by
 * topic, one by channel name. Every other message goes on to the base server. When a channel
 * disconnects or faults, its subscriptions are dropped. Publish copies the topic's subscriber list
 * under the lock, then sends outside it. It calls the message centre's generic Send, closed by
 * reflection over each subscription's envelope type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Envelope;
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    /// <summary>
    /// TSubscribeMessage and TUnsubscribeMessage pick which received messages this class consumes
    /// instead of passing them to the base; subclasses decide how each maps to a Subscription.
    /// </summary>
    public abstract class MessageSubscriptionServer<TSubscribeMessage, TUnsubscribeMessage> : MessageServer, IMessageSubscriptionServer
        where TSubscribeMessage : ICommsMessage
        where TUnsubscribeMessage : ICommsMessage
    {
        public event EventHandler<SubscriptionMessageServerClientEventArgs> Subscribed;
        public event EventHandler<SubscriptionMessageServerClientEventArgs> Unsubscribed;

        /// <summary>
        /// Maps each topic to its subscriptions; Publish reads it to find recipients. Every
        /// subscription object sits in both this map and _channelSubscriptions.
        /// </summary>
        private IDictionary<string, IList<ISubscription>> _topicSubscriptions;
        /// <summary>
        /// Maps each channel name to that channel's subscriptions, for duplicate checks and for
        /// clearing a channel that goes away. A key's list can be left empty after unsubscribes.
        /// </summary>
        private IDictionary<string, IList<ISubscription>> _channelSubscriptions;

        /// <summary>
        /// Guards both maps; events are raised and sends made outside it, so handlers and slow
        /// sends do not hold it.
        /// </summary>
        private readonly object _subscriptionLock = new object();

        /// <summary>
        /// The message centre's five-argument generic Send definition, found once so Publish can
        /// close it over each subscription's envelope type at run time.
        /// </summary>
        private MethodInfo publishSendMethod;

        public MessageSubscriptionServer(IMessageCentre messageCentre, IEnvelopeFactory envelopeFactory)
            : base(messageCentre, envelopeFactory)
        {

            _topicSubscriptions = new Dictionary<string, IList<ISubscription>>();
            _channelSubscriptions = new Dictionary<string, IList<ISubscription>>();

            // Matching these five parameter types selects the callback overload of the generic
            // Send, looked up on the runtime type of MessageCentre; the result is the open generic
            // definition.
            publishSendMethod = this.MessageCentre.GetType().GetMethod("Send", new[] { typeof(string), typeof(IMessage), typeof(EventHandler<MessageTransferEventArgs>), typeof(EventHandler<MessageTransferEventArgs>), typeof(EventHandler<MessageTransferFailureEventArgs>) });

        }

        /// <summary>
        /// Dropping a faulted channel's subscriptions means later publishes skip it. Any error
        /// while dropping is swallowed, so the base fault handling still runs.
        /// </summary>
        protected override void OnClientFaulted(IMessageChannel channel, Exception fault)
        {

            try
            {
                DeleteChannelSubscriptions(channel.Name);
            }
            catch
            {
            }

            base.OnClientFaulted(channel, fault);
        }

        /// <summary>
        /// Subscriptions are removed before the base handling runs. Unlike the fault path, an
        /// exception from removal propagates, and the base handler is then skipped.
        /// </summary>
        protected override void OnClientDisconnected(IMessageChannel channel) 
        {
            DeleteChannelSubscriptions(channel.Name);
            base.OnClientDisconnected(channel);            
        }

        /// <summary>
        /// Subscribe and unsubscribe messages are consumed here and never reach base.OnReceipt.
        /// Every other message is passed on.
        /// </summary>
        protected override void OnReceipt(object sender, MessageReceiptEventArgs e)
        {
            IMessage message = e.Receipt.Message;

            // && short-circuits: once the first IfIs reports a subscribe message, the unsubscribe
            // check is skipped and the else branch logs the message as handled.
            if (!message.IfIs<TSubscribeMessage>(subscribeMessage =>
            {
                Log.Debug("MessageSubscriptionServer: SubscribeMessage received.");
                Subscription subscription = GetSubscriptionFromSubscribeMessage(subscribeMessage, e.Receipt.Channel, e.Receipt.EnvelopeType);
                Log.Debug("MessageSubscriptionServer: Subscription is for topic '{0}'.", subscription.Topic);
                // Throws InvalidOperationException if this channel already holds the topic, or
                // ArgumentException if the subscription is incomplete. Either exception escapes
                // OnReceipt.
                CreateSubscription(subscription, subscribeMessage);
                Log.Debug("MessageSubscriptionServer: Subscribed channel '{0}' to topic '{1}'.", subscription.Channel.Name, subscription.Topic);
            })
            && !message.IfIs<TUnsubscribeMessage>(unsubscribeMessage =>
            {
                Log.Debug("MessageSubscriptionServer: UnsubscribeMessage received.");
                Subscription subscription = GetSubscriptionFromUnsubscribeMessage(unsubscribeMessage, e.Receipt.Channel, e.Receipt.EnvelopeType);
                Log.Debug("MessageSubscriptionServer: UnsubscribeMessage is for Topic '{0}'.", subscription.Topic);
                // Unsubscribing from a topic the channel never joined changes nothing, but still
                // raises Unsubscribed.
                DeleteSubscription(subscription, unsubscribeMessage);
                Log.Debug("MessageSubscriptionServer: Unsubscribed channel '{0}' from topic '{1}'.", subscription.Channel.Name, subscription.Topic);
            }
            ))
            {
                base.OnReceipt(sender, e);
            }
            else
            {
                Log.Debug("MessageEndPoint.OnReceipt: Handled by MessageSubscriptionServer.");
            }

        }

        /// <summary>
        /// The receipt's channel and envelope type are passed in. The envelope type stored on the
        /// result is the one Publish later sends with.
        /// </summary>
        protected abstract Subscription GetSubscriptionFromSubscribeMessage(TSubscribeMessage subscribeMessage, IMessageChannel channel, Type envelopeType);

        /// <summary>
        /// DeleteSubscription uses only the result's Topic and Channel.Name, matching stored
        /// entries by those values rather than by reference.
        /// </summary>
        protected abstract Subscription GetSubscriptionFromUnsubscribeMessage(TUnsubscribeMessage unsubscribeMessage, IMessageChannel channel, Type envelopeType);

        /// <summary>
        /// Adds the subscription to both maps under the lock, creating each key's list on first
        /// use, then raises Subscribed outside the lock. Example: channel "A" subscribes to "news"
        /// twice. The first call adds it to both lists; the second finds "news" in A's list and
        /// throws before either list changes.
        /// </summary>
        private void CreateSubscription(ISubscription subscription, TSubscribeMessage subscribeMessage)
        {
            lock (_subscriptionLock)
            {
                // Validated inside the lock, so a rejected subscription leaves both maps
                // untouched.
                if (subscription == null || string.IsNullOrWhiteSpace(subscription.Topic) || string.IsNullOrWhiteSpace(subscription.Channel.Name))
                    throw new ArgumentException("subscription is incomplete");

                if (!_topicSubscriptions.ContainsKey(subscription.Topic))
                {
                    _topicSubscriptions.Add(subscription.Topic, new List<ISubscription>());
                }

                if (!_channelSubscriptions.ContainsKey(subscription.Channel.Name))
                {
                    _channelSubscriptions.Add(subscription.Channel.Name, new List<ISubscription>());
                }

                // Duplicates are checked per channel only, so many channels can share one topic.
                if (_channelSubscriptions[subscription.Channel.Name].FirstOrDefault(s => s.Topic == subscription.Topic) != null)
                    throw new InvalidOperationException("Subscription already exists");

                // Adding to both maps in one locked block keeps them in step for Publish and
                // DeleteChannelSubscriptions.
                _topicSubscriptions[subscription.Topic].Add(subscription);
                _channelSubscriptions[subscription.Channel.Name].Add(subscription);
            }

            // Raised after the lock is released, so handler code does not block other threads'
            // subscription changes or publishes.
            if(Subscribed != null)
            {
                Subscribed(this, new SubscriptionMessageServerClientEventArgs(subscription.Channel, subscription.Topic, subscribeMessage));
            }
        }

        /// <summary>
        /// Removes the entry matching the topic and channel name from each map on its own, under
        /// the lock, then raises Unsubscribed. A missing key or missing match is skipped quietly.
        /// Keys whose lists become empty are kept.
        /// </summary>
        private void DeleteSubscription(ISubscription subscription, TUnsubscribeMessage unsubscribeMessage)
        {
            lock (_subscriptionLock)
            {
                if (subscription == null || string.IsNullOrWhiteSpace(subscription.Topic) || string.IsNullOrWhiteSpace(subscription.Channel.Name))
                    throw new ArgumentException("subscription is incomplete");

                if (_channelSubscriptions.ContainsKey(subscription.Channel.Name))
                {
                    // Matches by topic string rather than object identity, so a Subscription
                    // freshly built from an unsubscribe request finds the stored one.
                    IEnumerable<ISubscription> channelTopicSubscriptions = _channelSubscriptions[subscription.Channel.Name].Where(s => s.Topic == subscription.Topic);

                    if (channelTopicSubscriptions != null && channelTopicSubscriptions.Any())
                    {
                        // CreateSubscription never stores two entries for the same channel and
                        // topic, so more than one match throws instead of picking one to remove.
                        if (channelTopicSubscriptions.Count() > 1)
                            throw new SubscriptionException(string.Format("There is currently more than one topic subscription for topic '{0}' and channel '{1}'", subscription.Topic, subscription.Channel.Name));

                        // ElementAt runs the query before Remove changes the list. Remove then
                        // deletes that exact stored object by reference.
                        if (!_channelSubscriptions[subscription.Channel.Name].Remove(channelTopicSubscriptions.ElementAt(0)))
                            throw new SubscriptionException(string.Format("Failed to delete topic subscription for topic '{0}' and channel '{1}'", subscription.Topic, subscription.Channel.Name));
                    }
                }

                if (_topicSubscriptions.ContainsKey(subscription.Topic))
                {
                    // Matches by channel name here, the other half of the same channel and topic
                    // pair.
                    IEnumerable<ISubscription> topicChannelSubscriptions = _topicSubscriptions[subscription.Topic].Where(s => s.Channel.Name == subscription.Channel.Name);

                    if (topicChannelSubscriptions != null && topicChannelSubscriptions.Any())
                    {
                        if (topicChannelSubscriptions.Count() > 1)
                            throw new SubscriptionException(string.Format("There is currently more than one channel subscription for topic '{0}' and channel '{1}'", subscription.Topic, subscription.Channel.Name));

                        if (!_topicSubscriptions[subscription.Topic].Remove(topicChannelSubscriptions.ElementAt(0)))
                            throw new SubscriptionException(string.Format("Failed to delete channel subscription for topic '{0}' and channel '{1}'", subscription.Topic, subscription.Channel.Name));
                    }
                }
            }

            // Raised even when nothing was removed. When reached from DeleteChannelSubscriptions,
            // the message is default(TUnsubscribeMessage), which is null for a class type.
            if(Unsubscribed != null)
            {
                Unsubscribed(this, new SubscriptionMessageServerClientEventArgs(subscription.Channel, subscription.Topic, unsubscribeMessage));
            }
        }

        /// <summary>
        /// This holds the lock only to read and change the channel map; each DeleteSubscription call
        /// takes it itself. The list is copied with ToArray because DeleteSubscription removes items
        /// from it while the loop runs.
        /// </summary>
        private void DeleteChannelSubscriptions(string channelName)
        {
            bool found;
            ISubscription[] subs = null;
            lock (_subscriptionLock)
            {
                found = _channelSubscriptions.ContainsKey(channelName);
                // A key holding a null list still counts as found, so the key is still removed
                // below with nothing to unsubscribe.
                if (found && _channelSubscriptions[channelName] != null)
                    subs = _channelSubscriptions[channelName].ToArray();
            }
            if (found)
            {
                Log.Debug("DeleteChannelSubscriptions: Removing subscriptions for '" + channelName + "'");
                if (subs != null)
                {
                    foreach (ISubscription subscription in subs)
                    {
                        // Each removal also clears the matching entry from the topic map and
                        // raises Unsubscribed without a request message.
                        DeleteSubscription(subscription, default(TUnsubscribeMessage));
                    }
                }
                lock (_subscriptionLock)
                {
                    // DeleteSubscription leaves the channel key in place even when its list is
                    // empty, so the key is dropped here.
                    _channelSubscriptions.Remove(channelName);
                }
            }
        }

        /// <summary>
        /// With no callbacks, any per-channel send failure is caught and dropped.
        /// </summary>
        public void Publish(string topic, IMessage message)
        {
            Publish(topic, message, null, null, null);
        }

        /// <summary>
        /// Passes a null channel filter, which means every subscriber of the topic.
        /// </summary>
        public void Publish(string topic, IMessage message, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<PublishFailedEventArgs> onDeliveryFailed)
        {
            Publish(topic, message, null, onDeliveryAcknowledged, onDeliveryComplete, onDeliveryFailed);
        }

        /// <summary>
        /// Sends only to channels that are both listed and subscribed to the topic; a listed
        /// channel without a subscription gets nothing.
        /// </summary>
        public void PublishToChannels(ICollection<IMessageChannel> messageChannels, string topic, IMessage message)
        {
            Publish(topic, message, messageChannels, null, null, null);
        }

        public void PublishToChannels(ICollection<IMessageChannel> messageChannels, string topic, IMessage message, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<PublishFailedEventArgs> onDeliveryFailed)
        {
            Publish(topic, message, messageChannels, onDeliveryAcknowledged, onDeliveryComplete, onDeliveryFailed);
        }

        /// <summary>
        /// Validates the arguments, copies the topic's list under the lock, then sends outside it.
        /// A topic never subscribed leaves the copy null, so nothing is sent or logged. Each
        /// failure, whether thrown at once or reported later through the callback, reaches
        /// onDeliveryFailed with the channel name, and one failing channel does not stop the rest.
        /// Example: three subscribers and a filter holding two of them gives two send attempts,
        /// while the log still counts three subscriptions.
        /// </summary>
        private void Publish(string topic, IMessage message, ICollection<IMessageChannel> messageChannels, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<PublishFailedEventArgs> onDeliveryFailed)
        {
            if (string.IsNullOrWhiteSpace(topic))
                throw new ArgumentException("topic must have a value");

            if (message == null)
                throw new ArgumentNullException("message must have a value");

            ISubscription[] subscriptions = null;
            lock (_subscriptionLock)
            {
                if (_topicSubscriptions.ContainsKey(topic))
                    subscriptions = _topicSubscriptions[topic].ToArray();
            }

            if (subscriptions != null)
            {

                // Times the whole loop, including subscriptions the filter skips.
                Stopwatch watch = Stopwatch.StartNew();

                Log.Debug("MessageSubscriptionServer.Publish: Publishing to " + subscriptions.Length + " subscriptions.");
                foreach (ISubscription subscription in subscriptions)
                {
                    // A null collection means no filter. Otherwise Contains must find the same
                    // channel object the subscription holds.
                    if (messageChannels == null || messageChannels.Contains(subscription.Channel))
                    {
                        try
                        {
                            // Converts the message centre's failure callback into
                            // PublishFailedEventArgs that name the failing channel; the lambda
                            // captures this iteration's subscription.
                            EventHandler<MessageTransferFailureEventArgs> onSendFailed = (s, e) =>
                            {
                                if (onDeliveryFailed != null)
                                    onDeliveryFailed(this, new PublishFailedEventArgs(message, subscription.Channel.Name, e.Fault));
                            };

                            // Reflection is needed because the envelope type is only known at run
                            // time. An exception thrown inside Send arrives wrapped in
                            // TargetInvocationException, and that wrapper is what the catch
                            // reports.
                            publishSendMethod.MakeGenericMethod(subscription.EnvelopeType).Invoke(this.MessageCentre, new object[] { subscription.Channel.Name, message, onDeliveryAcknowledged, onDeliveryComplete, onSendFailed });
                        }
                        catch (Exception ex)
                        {
                            // Failures at send time, reflection errors included, are reported the
                            // same way as later delivery failures; with no handler they are
                            // dropped.
                            if (onDeliveryFailed != null)
                                onDeliveryFailed(this, new PublishFailedEventArgs(message, subscription.Channel.Name, ex));
                        }
                    }
                }

                watch.Stop();

                Log.Debug("MessageSubscriptionServer.Publish: Publishing complete for " + subscriptions.Length + " subscriptions. Took " + watch.ElapsedMilliseconds + "ms");
            }
        }
    }
}
