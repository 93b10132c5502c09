/*
 * Rebinds a non-generic message to the generic form and closes the private worker over the
 * message's generic argument. The worker passes the parameter string to the manager, then runs the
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
    public class SetInboundRequestParametersMessageHandler : BroadcastMessageHandler<SetInboundRequestParametersMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public SetInboundRequestParametersMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(SetInboundRequestParametersMessage message)
        {
            // Only non-generic messages are rebuilt, using the entity's runtime type. A generic
            // message keeps its original T.
            if (!message.GetType().IsGenericType)
            {
                Type entityType = message.Entity.GetType();

                // Rebinds the base SetInboundRequestParametersMessage to a SetInboundRequestParametersMessage<T> where T is the type of the mobile entity property;
                message = Activator.CreateInstance(typeof(SetInboundRequestParametersMessage<>).MakeGenericType(entityType),
                    new object[] { message.Entity, message.Owner, message.InboundRequestParameters, message.Callback }) as SetInboundRequestParametersMessage;
            }

            this.GetType().GetMethod("SetInboundRequestParameters", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.GetType().GetGenericArguments()[0]).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void SetInboundRequestParameters<T>(SetInboundRequestParametersMessage<T> message) where T : IMobileEntity, new()
        {
            try
            {
                // This call and the callback share one try, so a manager failure is reported with
                // the same callback-failure text.
                this.entityManager.SetInboundRequestParameters<T>(message.Entity, message.InboundRequestParameters);
                message.Callback?.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SetInboundRequestParameters Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "SetInboundRequestParameters"));

                // Rethrowing skips the Handled assignment in HandleBroadcastMessage.
                throw;
            }
        }
    }
}
