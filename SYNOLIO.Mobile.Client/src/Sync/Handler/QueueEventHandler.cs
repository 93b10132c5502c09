/*
 * Event delegate for queue events, accepting only MobileEntity types as T.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public delegate void QueueEventHandler<T>(object sender, QueueEventArgs<T> e) where T : MobileEntity;
}
