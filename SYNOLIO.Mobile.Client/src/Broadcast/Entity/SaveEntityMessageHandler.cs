/*
 * Rebinds the message to SaveEntityMessage<T> for the entity's runtime type, closes the private
 * worker over that type and saves through the manager. It then runs the callback and marks the
 * message handled. A failing callback triggers two notifications, then the error callback, then a
 * rethrow.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SaveEntityMessageHandler : BroadcastMessageHandler<SaveEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public SaveEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(SaveEntityMessage message)
        {
            // Rebinding also happens for a generic message whose argument differs from the
            // entity's type. For example, a SaveEntityMessage<Base> holding a Derived instance
            // becomes a SaveEntityMessage<Derived>, matching the worker closed over Derived.
            if (!message.GetType().IsGenericType || message.GetType().GetGenericArguments()[0] != message.Entity.GetType())
            {
                Type entityType = message.Entity.GetType();

                // Rebinds the base SaveEntityMessage (or one typed as a base of the entity) to a SaveEntityMessage<T> where T is the type of the mobile entity property;
                message = Activator.CreateInstance(typeof(SaveEntityMessage<>).MakeGenericType(entityType),
                    new object[] { message.Entity, message.Callback, message.OnErrorCallback }) as SaveEntityMessage;
            }

            this.GetType().GetMethod("SaveEntity", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            // This marks the possibly rebuilt instance, not necessarily the object the sender
            // created.
            message.Handled = true;
        }

        private void SaveEntity<T>(SaveEntityMessage<T> message) where T : IMobileEntity, new()
        {
            // Save errors are outside the try, so the error callback does not see them.
            this.entityManager.Save<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SaveEntity Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "SaveEntity"));

                // For a wrapped exception, the error callback receives the inner message, for
                // example the cause's text rather than the wrapper's.
                message.OnErrorCallback?.Invoke(ex.InnerException?.Message ?? ex.Message);

                throw;
            }
        }
    }
}
