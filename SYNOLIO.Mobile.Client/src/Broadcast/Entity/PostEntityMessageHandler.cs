/*
 * Closes the private worker over the entity's runtime type, posts the entity through the manager,
 * then runs the callback and marks the message handled. When the callback throws, a summary
 * notification is always broadcast. The detailed exception notification is left out for
 * corrupted-database messages. The exception is then rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class PostEntityMessageHandler : BroadcastMessageHandler<PostEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public PostEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(PostEntityMessage message)
        {
            // The message must be a PostEntityMessage<T> whose T is the entity's runtime type,
            // because that type is what the worker is closed over.
            this.GetType().GetMethod("PostEntity", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void PostEntity<T>(PostEntityMessage<T> message) where T : IMobileEntity, new()
        {
            // Post errors are outside the try, so they propagate without notifications.
            this.entityManager.Post<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("PostEntity Broadcast Message Callback threw an exception", true));

                // Only broadcast the exception details if it's not a corrupted database error
                if (!ex.Message.ToLower().Contains("database disk image is malformed"))
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "PostEntity"));
                } 

                throw;
            }
        }
    }
}
