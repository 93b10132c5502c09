/*
 * Requests one entity by integer id and handles that request. Each generic constructor passes
 * typeof(T) to the base, so the handler can close its private worker over that type by reflection.
 * The worker loads the entity, as a copy when AsCopy is set, and hands it to the typed callback;
 * the handler then marks the message handled. Unlike most sibling handlers, no catch surrounds the
 * reflective call, so manager and callback failures leave HandleBroadcastMessage.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetEntityByIdMessage : BroadcastMessage
    {
        public Type MobileEntityType { get; private set; }

        public int Id { get; private set; }

        public bool ThrowExceptionIfNotFound { get; private set; }
        
        public bool AsCopy { get; private set; }

        /// <summary>
        /// Both generic constructors pass null here, so for them this base callback is always null.
        /// </summary>
        public Action<IMobileEntity> Callback { get; private set; }

        internal GetEntityByIdMessage(Type mobileEntityType, int id, bool throwExceptionIfNotFound, bool asCopy, Action<IMobileEntity> callback)
        {
            this.MobileEntityType = mobileEntityType;
            this.Id = id;
            this.ThrowExceptionIfNotFound = throwExceptionIfNotFound;
            this.AsCopy = asCopy;
            this.Callback = callback;
        }
    }

    public class GetEntityByIdMessage<T> : GetEntityByIdMessage, IAsyncMessage<T> where T : IMobileEntity
    {
        /// <summary>
        /// Hides the base Callback. The worker receives the typed message, so this typed delegate
        /// is the one it invokes.
        /// </summary>
        public Action<T> Callback { get; set; }

        /// <summary>
        /// This overload always passes false for AsCopy.
        /// </summary>
        public GetEntityByIdMessage(int id, bool throwExceptionIfNotFound = false, Action<T> callback = null) : base(typeof(T), id, throwExceptionIfNotFound, false, null)
        {
            this.Callback = callback;
        }

        public GetEntityByIdMessage(int id, bool throwExceptionIfNotFound, bool asCopy, Action<T> callback) : base(typeof(T), id, throwExceptionIfNotFound, asCopy, null)
        {
            this.Callback = callback;
        }
    }

    public class GetEntityByIdMessageHandler : BroadcastMessageHandler<GetEntityByIdMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public GetEntityByIdMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(GetEntityByIdMessage message)
        {
            // MobileEntityType always equals the message's T when built through the generic
            // constructors, so the closed worker accepts this message. Exceptions come out wrapped
            // in a TargetInvocationException and skip the Handled assignment.
            this.GetType().GetMethod("GetEntityById", BindingFlags.NonPublic | BindingFlags.Instance).
                MakeGenericMethod(message.MobileEntityType).Invoke(this, new object[] { message });

            message.Handled = true;
        }

        private void GetEntityById<T>(GetEntityByIdMessage<T> message) where T : IMobileEntity, new()
        {
            // ThrowExceptionIfNotFound is passed straight to the manager, which decides what a
            // missing id produces.
            var result = message.AsCopy ? entityManager.GetByIdAsCopy<T>(message.Id, message.ThrowExceptionIfNotFound) : entityManager.GetById<T>(message.Id, message.ThrowExceptionIfNotFound);

            try
            {
                if (message.Callback != null)
                    message.Callback.Invoke(result);
            }
            catch (Exception ex)
            {
                // The null-conditional calls skip the notifications when no controller is
                // attached; the exception is rethrown either way.
                this.BroadcastController?.BroadcastMessage(new NotificationMessage("GetEntityById Broadcast Message Callback threw an exception", true));
                this.BroadcastController?.BroadcastMessage(new NotificationMessage(ex, "GetEntityById"));

                throw;
            }
        }
    }
}
