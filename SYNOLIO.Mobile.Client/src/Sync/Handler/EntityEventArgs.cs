/*
 * Event data that carries one mobile entity, set in the constructor and read-only to handlers
 * afterwards.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    using System;

    public class EntityEventArgs : EventArgs
    {
        public IMobileEntity Entity { get; private set; }

        public EntityEventArgs(IMobileEntity entity)
        {
            this.Entity = entity;
        }
    }
}
