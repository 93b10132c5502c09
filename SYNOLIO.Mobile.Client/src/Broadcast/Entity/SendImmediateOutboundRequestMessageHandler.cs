/*
 * Rebinds a non-generic message to the generic form and closes the private worker over the
 * message's generic argument. The worker sends the request through the manager, then runs the
 * callback. Any failure triggers two notification broadcasts and is rethrown, so Handled is set
 * only on success.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SendImmediateOutboundRequestMessageHandler : BroadcastMessageHandler<SendImmediateOutboundRequestMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public SendImmediateOutboundRequestMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(SendImmediateOutboundRequestMessage message)
        {
            // A generic message keeps its own T even when the entity is of a derived type.
            if (!message.GetType().IsGenericType)
            {
                Type entityType = message.Entity.GetType();

                // Rebinds the base SendImmediateOutboundRequestMessage to a SendImmediateOutboundRequestMessage<T> where T is the type of the mobile entity property;
                message = Activator.CreateInstance(typeof(SendImmediateOutboundRequestMessage<>).MakeGenericType(entityType),
                    new object[] { message.Entity, message.Owner, message.Callback }) as SendImmediateOutboundRequestMessage;
            }

            // Dispatch uses the typed message's generic argument, matching the worker's parameter.
            this.GetType().GetMethod("SendImmediateOutboundRequest", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.GetType().GetGenericArguments()[0]).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void SendImmediateOutboundRequest<T>(SendImmediateOutboundRequestMessage<T> message) where T : IMobileEntity, new()
        {
            try
            {
                // T is the message's type argument, not necessarily the entity's runtime type. For
                // example, SendImmediateOutboundRequestMessage<Base> holding a Derived instance
                // calls the manager with Base.
                this.entityManager.SendImmediateOutboundRequest<T>(message.Entity);
                message.Callback?.Invoke();
            }
            catch (Exception ex)
            {
                // A callback failure falls into the same catch as a manager failure.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SendImmediateOutboundRequest Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "SendImmediateOutboundRequest"));

                throw;
            }
        }
    }
}
