/*
 * Rebinds a non-generic message to the generic form for the entity's runtime type and closes the
 * private worker over that type. The worker asks ConnectivityHelper whether a connection exists.
 * If one does, the manager sends the request; if not, a "No data connection available"
 * notification goes out. The callback runs in both branches. Errors caught by the worker trigger
 * two notification broadcasts and are rethrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SendImmediateInboundRequestMessageHandler : BroadcastMessageHandler<SendImmediateInboundRequestMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public SendImmediateInboundRequestMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(SendImmediateInboundRequestMessage message)
        {
            // Only non-generic messages are rebuilt. A generic message must already have T equal
            // to the entity's runtime type.
            if (!message.GetType().IsGenericType)
            {
                Type entityType = message.Entity.GetType();

                // Rebinds the base SendImmediateInboundRequestMessage to a SendImmediateInboundRequestMessage<T> where T is the type of the mobile entity property;
                message = Activator.CreateInstance(typeof(SendImmediateInboundRequestMessage<>).MakeGenericType(entityType),
                    new object[] { message.Entity, message.Owner, message.InboundRequestParameters, message.PersistRequestParams, message.Callback }) as SendImmediateInboundRequestMessage;
            }

            this.GetType().GetMethod("SendImmediateInboundRequest", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.Entity.GetType()).Invoke(this, new object[] { message });

            // This is set when Connected returns; whether the lambda has run by then depends on
            // that helper.
            message.Handled = true;
        }

        private void SendImmediateInboundRequest<T>(SendImmediateInboundRequestMessage<T> message) where T : IMobileEntity, new()
        {
            try
            {
                // The catch covers only exceptions raised before Connected returns. A failure
                // inside the lambda is caught only if the helper runs the lambda during this call.
                ConnectivityHelper.Connected(message.Owner, connectivityResult =>
                {
                    if (connectivityResult.Connected)
                        this.entityManager.SendImmediateInboundRequest<T>(message.Entity, message.InboundRequestParameters, message.PersistRequestParams);
                    else
                        this.BroadcastController.BroadcastMessage(new NotificationMessage("No data connection available"));

                    // The callback runs whether or not the request was sent.
                    if (message.Callback != null)
                        message.Callback.Invoke();
                });
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SendImmediateInboundRequest Broadcast Message Callback threw an exception", true));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "SendImmediateInboundRequest"));

                throw;
            }
        }
    }
}
