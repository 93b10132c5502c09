/*
 * Asks for an entity to be saved, with an optional success callback and an error callback that
 * takes a text message. The base constructor is public, so a non-generic message can be sent; the
 * handler rebinds it to the generic type. The generic Entity casts the stored entity to T.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SaveEntityMessage : BroadcastMessage
    {
        public IMobileEntity Entity { get; private set; }

        public Action Callback { get; private set; }
        /// <summary>
        /// The handler calls this only when the success callback throws. It passes the inner
        /// exception's message when there is one.
        /// </summary>
        public Action<string> OnErrorCallback { get; private set; }

        public SaveEntityMessage(IMobileEntity entity, Action callback = null, Action<string> onErrorCallback = null)
        {
            this.Entity = entity;
            this.Callback = callback;
            this.OnErrorCallback = onErrorCallback;
        }
    }

    public class SaveEntityMessage<T> : SaveEntityMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public SaveEntityMessage(T entity, Action callback = null, Action<string> onErrorCallback = null) : base(entity, callback, onErrorCallback)
        {
        }
    }
}
