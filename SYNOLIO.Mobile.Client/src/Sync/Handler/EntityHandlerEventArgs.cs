/*
 * Event data holding only a mutable Handled flag, which is false until a listener sets it.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public class EntityHandlerEventArgs : EventArgs
    {
        public Boolean Handled { get; set; }

        public EntityHandlerEventArgs()
        {
        }
    }
}
