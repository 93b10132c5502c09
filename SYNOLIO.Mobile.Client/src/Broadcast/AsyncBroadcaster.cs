/*
 * Turns callback-based messages into awaitable tasks. Each async broadcast wraps the message so
 * that its Callback releases a semaphore that starts at zero. It then sends the message through
 * the broadcast controller and awaits that semaphore. The generic form also stores the value
 * passed to the callback and returns it. BroadcastAndForget sends without waiting. The returned
 * task completes only after some handler calls the message's Callback.
 */
using SYNOLIO.Broadcast;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.Broadcast
{
    public class AsyncBroadcaster : IAsyncBroadcaster
    {
        private readonly IBroadcastController broadcastController;

        public AsyncBroadcaster(IBroadcastController broadcastController)
        {
            this.broadcastController = broadcastController;
        }

        public async Task<T> BroadcastAsync<T>(IAsyncMessage<T> message)
        {
            // The wrapper replaces the message's Callback before the broadcast, so a handler that
            // answers during BroadcastMessage still reaches the semaphore.
            var wrapper = new AsyncMessageWrapper<T>(message);
            broadcastController.BroadcastMessage(wrapper.Message);
            return await wrapper.WaitForResultAsync();
        }

        public async Task BroadcastAsync(IAsyncMessage message)
        {
            var wrapper = new AsyncMessageWrapper(message);
            broadcastController.BroadcastMessage(wrapper.Message);
            await wrapper.WaitAsync();
        }

        public void BroadcastAndForget(IBroadcastMessage message)
        {
            broadcastController.BroadcastMessage(message);
        }

        private class AsyncMessageWrapper<T>
        {
            /// <summary>
            /// Starts at zero. If the callback fires before WaitForResultAsync is awaited, the
            /// count becomes 1 and the wait returns at once.
            /// </summary>
            private readonly SemaphoreSlim semaphore = new SemaphoreSlim(0);

            private T result;

            public AsyncMessageWrapper(IAsyncMessage<T> message)
            {
                Message = message;
                Message.Callback = ExecuteCallbackAndWait;
            }

            public IAsyncMessage<T> Message { get; }

            private void ExecuteCallbackAndWait(T messageResult)
            {
                // The result is stored before Release, so the awaiting side reads the final value.
                result = messageResult;
                semaphore.Release();
            }

            public async Task<T> WaitForResultAsync()
            {
                await semaphore.WaitAsync();
                return result;
            }
        }

        private class AsyncMessageWrapper
        {
            private readonly SemaphoreSlim semaphore = new SemaphoreSlim(0);

            public AsyncMessageWrapper(IAsyncMessage message)
            {
                Message = message;
                Message.Callback = ExecuteCallbackAndWait;
            }

            public IAsyncMessage Message { get; }

            private void ExecuteCallbackAndWait()
            {
                semaphore.Release();
            }

            public async Task WaitAsync()
            {
                await semaphore.WaitAsync();
            }
        }
    }
}
