using System;
using System.Reflection;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class CompleteEntityMessageHandler : BroadcastMessageHandler<CompleteEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public CompleteEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        /// <summary>
        /// The generic method is closed over the entity's runtime type; a message typed as a base of
        /// the entity is first rebuilt for that type, as the save handler does. A null Entity
        /// throws here.
        /// </summary>
        public override void HandleBroadcastMessage(CompleteEntityMessage message)
        {
            if (message.GetType().GetGenericArguments()[0] != message.Entity.GetType())
                message = (CompleteEntityMessage)Activator.CreateInstance(typeof(CompleteEntityMessage<>).MakeGenericType(message.Entity.GetType()), message.Entity, message.Callback);

            // Call our own method using reflection so we can call our own generic method with the correct type
            MethodInfo method = this.GetType().GetMethod(nameof(this.CompleteEntity), BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo generic = method.MakeGenericMethod(message.Entity.GetType());
            // MethodInfo.Invoke wraps exceptions from CompleteEntity in TargetInvocationException.
            // Handled is then left false.
            generic.Invoke(this, new object[] { message });
            message.Handled = true;
        }

        /// <summary>
        /// The callback runs only after Complete returns. Callback failures are notified and
        /// rethrown.
        /// </summary>
        private void CompleteEntity<T>(CompleteEntityMessage<T> message) where T : StatusAwareMobileEntity, new()
        {
            this.entityManager.Complete<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                {
                    message.Callback();
                }
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("CompleteEntity Broadcast Message Callback threw an exception"));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(CompleteEntity)));

                throw;
            }
        }
    }
}
