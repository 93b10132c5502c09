/*
 * Retypes a non-generic message into RetrySendingEntityMessage<T> for the entity's runtime type.
 * It then closes the private worker over that type, calls the manager's RetrySending and runs the
 * callback. A failing callback triggers two notification broadcasts and is rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class RetrySendingEntityMessageHandler : BroadcastMessageHandler<RetrySendingEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public RetrySendingEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(RetrySendingEntityMessage message)
        {
            // Only non-generic messages are rebuilt. A generic one is passed on unchanged, so its
            // T must already equal the entity's runtime type.
            if (!message.GetType().IsGenericType)
            {
                Type entityType = message.Entity.GetType();
                // After this, message refers to the new instance, and that instance is the one
                // marked handled below.
                message = Activator.CreateInstance(typeof(RetrySendingEntityMessage<>).MakeGenericType(entityType),
                    new object[] { message.Entity, message.Callback }) as RetrySendingEntityMessage;
            }

            this.GetType().GetMethod("RetrySendingEntity", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void RetrySendingEntity<T>(RetrySendingEntityMessage<T> message) where T : IMobileEntity, new()
        {
            // Manager errors fall outside the try and propagate without notifications.
            this.entityManager.RetrySending<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("RetrySendingEntity Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "RetrySendingEntity"));

                throw;
            }
        }
    }
}
