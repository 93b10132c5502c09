/*
 * Fetches the child entities linked to a parent template through the entity manager and passes
 * them to the message's callback. HandleBroadcastMessage uses reflection to close the private
 * generic worker over the message's MobileEntityType, then marks the message handled. A failing
 * callback triggers two notification broadcasts, runs OnErrorCallback and is rethrown. The outer
 * catch then swallows it after two more notifications, so this handler never lets an exception
 * out.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetEntitiesByParentTemplateMessageHandler : BroadcastMessageHandler<GetEntitiesByParentTemplateMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public GetEntitiesByParentTemplateMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(GetEntitiesByParentTemplateMessage message)
        {
            try
            {
                // The entity type is known only at run time, so the worker is closed by
                // reflection. The message object must be a GetEntitiesByParentTemplateMessage<T>
                // whose T equals MobileEntityType, or Invoke cannot bind it.
                this.GetType().GetMethod("GetEntitiesByParentTemplate", BindingFlags.NonPublic | BindingFlags.Instance).
                    MakeGenericMethod(message.MobileEntityType).Invoke(this, new object[] { message });

                // This is reached only when the worker finishes without throwing. Any failure is
                // caught below and not rethrown, so Handled stays false.
                message.Handled = true;
            }
            catch (Exception ex)
            {
                // Reflection delivers worker exceptions here wrapped in a
                // TargetInvocationException. They are announced and then dropped.
                this.BroadcastController.BroadcastMessage(new NotificationMessage("GetEntitiesByParentTemplate Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
            }
        }

        private void GetEntitiesByParentTemplate<T>(GetEntitiesByParentTemplateMessage<T> message) where T : IChildMobileEntity, new()
        {
            // AsCopy selects the copying lookup. Errors from the manager are not caught in this
            // method and reach the outer catch.
            var result = message.AsCopy ? this.entityManager.GetByParentTemplateAsCopy<T>(message.ParentEntityTemplate) : this.entityManager.GetByParentTemplate<T>(message.ParentEntityTemplate);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke(result);
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("GetEntitiesByParentTemplate Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "GetEntitiesByParentTemplate"));

                // The error callback gets the inner exception's text if there is one, and the
                // exception's own text otherwise.
                message.OnErrorCallback?.Invoke(ex.InnerException?.Message ?? ex.Message);

                throw;
            }
        }
    }
}
