/*
 * Closes the private worker over the entity's runtime type and calls the manager's PostCopy. It
 * then runs the optional callback and marks the message handled. A failing callback triggers two
 * notification broadcasts and is rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class PostCopyEntityMessageHandler : BroadcastMessageHandler<PostCopyEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public PostCopyEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(PostCopyEntityMessage message)
        {
            // The worker is closed over the entity's runtime type. The message's own generic
            // argument must equal that type for Invoke to bind it; for example,
            // PostCopyEntityMessage<Derived> carrying a Derived instance.
            this.GetType().GetMethod("PostCopyEntity", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void PostCopyEntity<T>(PostCopyEntityMessage<T> message) where T : IMobileEntity, new()
        {
            // Manager errors are not caught here and leave through the reflective call wrapped in
            // a TargetInvocationException.
            this.entityManager.PostCopy<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("PostCopyEntity Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "PostCopyEntity"));

                // Rethrowing means Handled is not set.
                throw;
            }
        }
    }
}
