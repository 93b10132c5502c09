/*
 * Answers GetAllEntitiesMessage by loading entities from the entity manager and passing them to
 * the message's callback. Generic messages go by reflection to GetAllEntitiesByType<T>, closed
 * over MobileEntityType, and all others go to GetAllEntities. Each inner method reports failures
 * as notifications, calls OnErrorCallback and rethrows. HandleBroadcastMessage then reports the
 * failure again and swallows it, so Handled is set even when loading or the callback fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetAllEntitiesMessageHandler : BroadcastMessageHandler<GetAllEntitiesMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public GetAllEntitiesMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(GetAllEntitiesMessage message)
        {
            try
            {
                // Tests the runtime type: a GetAllEntitiesMessage<T> takes the typed path and a
                // plain GetAllEntitiesMessage takes the untyped one.
                if (message.GetType().IsGenericType)
                {
                    // Call our own method using reflection so we can call our own generic method with the correct type
                    MethodInfo method = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(m => m.Name == nameof(this.GetAllEntitiesByType) && m.IsGenericMethod);
                    // Generic constructors set MobileEntityType to typeof(T), which matches the
                    // GetAllEntitiesMessage<T> parameter that Invoke needs.
                    MethodInfo generic = method.MakeGenericMethod(message.MobileEntityType);
                    generic.Invoke(this, new object[] { message });
                }
                else
                {
                    this.GetAllEntities(message);
                }
            }
            catch (Exception ex)
            {
                // Reflection wraps the inner method's exception in a TargetInvocationException, so
                // the real cause is in InnerException. Example: a callback that throws "x" is
                // reported by both catches inside GetAllEntitiesByType and OnErrorCallback gets
                // "x". This catch then reports both the wrapper and the cause again.
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(HandleBroadcastMessage)));

                if (ex.InnerException != null)
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex.InnerException, nameof(HandleBroadcastMessage)));
                }
            }

            message.Handled = true;
        }

        /// <summary>
        /// The new() constraint must hold for MobileEntityType, or MakeGenericMethod throws before
        /// this runs, and that error lands in the caller's catch.
        /// </summary>
        private void GetAllEntitiesByType<T>(GetAllEntitiesMessage<T> message) where T : IMobileEntity, new()
        {
            try
            {
                // Using the passed queue type, save the entity to that queue
                IList<T> entities;

                // AsCopy selects GetAllAsCopy, which ignores QueueType.
                if (message.AsCopy)
                {
                    entities = this.entityManager.GetAllAsCopy<T>();
                }
                else
                {
                    // A null QueueType becomes the enum's default value here.
                    entities = this.entityManager.GetAll<T>(message.QueueType.GetValueOrDefault());
                }

                try
                {
                    if (message.Callback != null)
                    {
                        message.Callback(entities);
                    }
                }
                catch (Exception ex)
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage("GetAllEntities Broadcast Message Callback threw an exception"));
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(GetAllEntitiesByType)));

                    throw;
                }
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(GetAllEntitiesByType)));

                if (ex.InnerException != null)
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex.InnerException, nameof(GetAllEntitiesByType)));
                }

                // Prefers the inner exception's message, so a wrapped error reaches the caller
                // with the text of its cause. If OnErrorCallback itself throws, that exception
                // replaces this one.
                message.OnErrorCallback?.Invoke(ex.InnerException?.Message ?? ex.Message);
                
                throw;
            }
        }

        private void GetAllEntities(GetAllEntitiesMessage message)
        {
            try
            {
                // QueueType is passed through as nullable, and AsCopy is not read on this path.
                var entities = this.entityManager.GetAll(message.MobileEntityType, message.QueueType);

                try
                {
                    if (message.Callback != null)
                    {
                        message.Callback(entities);
                    }
                }
                catch (Exception ex)
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage("GetAllEntities Broadcast Message Callback threw an exception"));
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(GetAllEntities)));

                    throw;
                }
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(GetAllEntities)));

                if (ex.InnerException != null)
                {
                    this.BroadcastController.BroadcastMessage(new NotificationMessage(ex.InnerException, nameof(GetAllEntities)));
                }

                message.OnErrorCallback?.Invoke(ex.InnerException?.Message ?? ex.Message);

                throw;
            }
        }
    }
}
