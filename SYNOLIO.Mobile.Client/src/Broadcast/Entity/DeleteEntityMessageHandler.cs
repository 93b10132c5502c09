/*
 * Deletes the entities of a DeleteEntityMessage through the entity manager and then runs the
 * message's callback. HandleBroadcastMessage finds the private generic DeleteEntity by reflection,
 * closes it over the type argument of the DeleteEntityMessage<T> the message derives from, and
 * invokes it. Handled is set only after that call returns.
 */
using System;
using System.Linq;
using System.Reflection;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class DeleteEntityMessageHandler : BroadcastMessageHandler<DeleteEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public DeleteEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(DeleteEntityMessage message)
        {
            // Call our own method using reflection so we can call our own generic method with the correct type
            MethodInfo method = this.GetType().GetMethod(nameof(this.DeleteEntity), BindingFlags.Instance | BindingFlags.NonPublic);
            // T is taken from the message's declared type argument, so every entity is castable to
            // that type.
            Type messageType = message.GetType();
            // Climbs from the runtime type through its base types, so a non-generic subclass of
            // DeleteEntityMessage<T> still resolves to its T.
            while (!messageType.IsGenericType || messageType.GetGenericTypeDefinition() != typeof(DeleteEntityMessage<>))
            {
                messageType = messageType.BaseType;
            }

            MethodInfo generic = method.MakeGenericMethod(messageType.GetGenericArguments()[0]);
            // Invoke wraps any exception from DeleteEntity in a TargetInvocationException and lets
            // it propagate, so a failing delete or callback leaves Handled false.
            generic.Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void DeleteEntity<T>(DeleteEntityMessage<T> message) where T : IMobileEntity, new()
        {
            this.entityManager.Delete(message.Entities, message.DeleteFromOutBound);

            try
            {
                if (message.Callback != null)
                {
                    message.Callback();
                }
            }
            catch (Exception ex)
            {
                // The callback runs after the delete, so its failure is reported and rethrown with
                // the entities already deleted.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("DeleteEntity Broadcast Message Callback threw an exception"));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(DeleteEntity)));

                throw;
            }
        }
    }
}
