/*
 * Requests every stored entity of one type, with a result callback and an error callback. The
 * non-generic form takes a Type and a nullable queue and hands back IMobileEntity lists. The
 * generic form fixes MobileEntityType to typeof(T) and delivers IList<T>.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetAllEntitiesMessage : BroadcastMessage
    {
        public Type MobileEntityType { get; private set; }

        public Action<IList<IMobileEntity>> Callback { get; private set; }

        public Action<String> OnErrorCallback { get; set; }

        public bool AsCopy { get; private set; }

        /// <summary>
        /// The non-generic handler path passes null on as it is, while the generic path turns it
        /// into the enum's default value.
        /// </summary>
        public EntityQueue? QueueType { get; private set; }

        public String RequestParameters { get; private set; }

        public GetAllEntitiesMessage(Type mobileEntityType, EntityQueue? queueType, bool asCopy, Action<IList<IMobileEntity>> callback)
        {
            this.MobileEntityType = mobileEntityType;
            this.AsCopy = asCopy;
            this.QueueType = queueType;

            this.Callback = callback;
        }

        /// <summary>
        /// Leaves MobileEntityType null, so the entity manager then receives a null type.
        /// </summary>
        public GetAllEntitiesMessage(EntityQueue? queueType, bool asCopy, Action<IList<IMobileEntity>> callback) : this(null, queueType, asCopy, callback)
        {
        }
    }

    public class GetAllEntitiesMessage<T> : GetAllEntitiesMessage, IAsyncMessage<IList<T>> where T : IMobileEntity
    {
        /// <summary>
        /// Both members hide base members, and the generic constructors pass a null callback to the
        /// base. The base Callback therefore stays null, and the base OnErrorCallback stays null
        /// unless it is set through a base-typed reference.
        /// </summary>
        public new Action<IList<T>> Callback { get; set; }
        public new Action<String> OnErrorCallback { get; set; }

        public GetAllEntitiesMessage(Action<IList<T>> callback = null) : base(typeof(T), EntityQueue.Inbound, false, null)
        {
            this.Callback = callback;
        }

        public GetAllEntitiesMessage(Action<IList<T>> callback, Action<String> onErrorCallback = null) : base(typeof(T), EntityQueue.Inbound, false, null)
        {
            this.Callback = callback;
            this.OnErrorCallback = onErrorCallback;
        }

        public GetAllEntitiesMessage(bool asCopy, Action<IList<T>> callback = null, Action<string> onErrorCallback = null): base(typeof(T), EntityQueue.Inbound, asCopy, null)
        {
            this.OnErrorCallback = onErrorCallback;
            this.Callback = callback;
        }

        public GetAllEntitiesMessage(bool must, Action<IList<T>> associatedAction) : this(must, associatedAction, null)
        {
        }

        /// <summary>
        /// isBlocking is passed in the AsCopy position, and when it is true the handler ignores
        /// queueType.
        /// </summary>
        public GetAllEntitiesMessage(EntityQueue queueType, bool isBlocking, Action<IList<T>> callbackAction): base(typeof(T), queueType, isBlocking, null)
        {
            this.Callback = callbackAction;
        }
    }
}
