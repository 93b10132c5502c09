/*
 * Generic event delegate with SyncCompleteEventArgs<T>;
 * IInboundEntityHandler<T>.OnInboundSyncComplete matches its signature.
 */
namespace SYNOLIO.Mobile.Client.Sync
{
    public delegate void SyncCompleteEventHandler<T>(object sender, SyncCompleteEventArgs<T> e);
}
