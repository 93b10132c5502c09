/*
 * Sends broadcast messages fire-and-forget, or as awaitable tasks whose result type T matches the
 * message's type parameter.
 */
using System.Threading.Tasks;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast
{
    public interface IAsyncBroadcaster
    {
        void BroadcastAndForget(IBroadcastMessage message);
        Task<T> BroadcastAsync<T>(IAsyncMessage<T> message);
        Task BroadcastAsync(IAsyncMessage message);
    }
}
