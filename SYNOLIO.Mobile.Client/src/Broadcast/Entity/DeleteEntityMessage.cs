/*
 * Carries one or more entities to delete, an optional callback and a DeleteFromOutBound flag that
 * the handler passes to the entity manager. The generic form's type argument decides which generic
 * delete method the handler calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class DeleteEntityMessage : BroadcastMessage
    {
        public List<IMobileEntity> Entities { get; private set; }

        public Action Callback { get; private set; }

        public bool DeleteFromOutBound { get; set; }

        internal DeleteEntityMessage(IMobileEntity entity, IList<IMobileEntity> entities, Action callback)
        {
            this.Entities = new List<IMobileEntity>();

            // A null entity selects the list form, so a single-entity constructor given a null
            // entity passes a null list here, which AddRange rejects.
            if (entity == null)
            {
                this.Entities.AddRange(entities);
            }
            else
            {
                this.Entities.Add(entity);
            }

            this.Callback = callback;
        }
    }

    public class DeleteEntityMessage<T> : DeleteEntityMessage, IAsyncMessage where T : IMobileEntity
    {
        /// <summary>
        /// Hides the base Callback, and the handler reads this one. Setting it after construction
        /// changes what runs, while the base copy keeps its first value.
        /// </summary>
        public new Action Callback { get; set; }

        public new List<T> Entities
        {
            get
            {
                // Each read casts into a new list, so changes to the returned list do not reach
                // the message.
                return base.Entities.Cast<T>().ToList();
            }
        }

        public DeleteEntityMessage(T entity, Action onDeleted, bool deleteFromOutBound = false): base(entity, null, onDeleted)
        {
            this.Callback = onDeleted;
            DeleteFromOutBound = deleteFromOutBound;
        }

        public DeleteEntityMessage(T entity, bool deleteFromOutBound = false, bool deleteContainer = false) : base(entity, null, null)
        {
            this.Callback = null;
            DeleteFromOutBound = deleteFromOutBound;
        }

        public DeleteEntityMessage(IList<T> entities, Action callback, bool deleteFromOutBound = false) : base(null, entities.Cast<IMobileEntity>().ToList(), callback)
        {
            this.Callback = callback;
            DeleteFromOutBound = deleteFromOutBound;
        }
    }
}
