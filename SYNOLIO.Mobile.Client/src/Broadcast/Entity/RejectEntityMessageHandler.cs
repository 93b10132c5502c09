/*
 * Closes the private worker over the entity's runtime type, calls the manager's Reject, then runs
 * the callback and marks the message handled. A failing callback triggers two notification
 * broadcasts and is rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class RejectEntityMessageHandler : BroadcastMessageHandler<RejectEntityMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public RejectEntityMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(RejectEntityMessage message)
        {
            // The runtime type must meet the worker's constraints, StatusAwareMobileEntity with a
            // public parameterless constructor, or MakeGenericMethod throws ArgumentException.
            this.GetType().GetMethod("RejectEntity", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void RejectEntity<T>(RejectEntityMessage<T> message) where T : StatusAwareMobileEntity, new()
        {
            // Reject errors are not caught here and leave wrapped by the reflective call.
            this.entityManager.Reject<T>(message.Entity);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke();
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("RejectEntity Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "RejectEntity"));

                throw;
            }
        }
    }
}
