/*
 * Reads entities from the server on demand and saves them locally as an awaitable operation.
 * GetAll checks device connectivity and then API reachability before pulling one entity type
 * through the application's inbound handler on a worker thread, and reports failures through the
 * owning controller's broadcast. Save turns the callback-based save message into a task by pairing
 * it with a TaskCompletionSource.
 */
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Sync;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class ImmediateEntityManager
    {
        private readonly IController owner;
        private readonly IApplicationManager applicationManager;
        public ImmediateEntityManager(IController owner, IApplicationManager applicationManager)
        {
            this.owner = owner;
            this.applicationManager = applicationManager;
        }

        /// <summary>
        /// Connectivity is checked before API reachability, so an offline device fails without
        /// contacting the API. A failed API check throws ApiAvailableException, which the general
        /// catch below reports and rethrows.
        /// </summary>
        public async Task<IList<T>> GetAll<T>(string requestParams) where T : IMobileEntity, new()
        {
            try
            {
                var hasInternet = await ConnectivityHelper.IsConnected(owner);
                if (!hasInternet)
                    throw new NoInternetConnection();

                var apiAvailable = await ApiAvailableHelper.IsApiAvailable(owner);
                if (!apiAvailable)
                    throw new ApiAvailableException("Api not available");

                // The pull returns its list synchronously, so it runs on the thread pool to keep
                // the caller's thread free.
                IList<T> result = await Task.Run(() =>
                {
                    var inboundEntityHandler = applicationManager.EntityManager.GetInboundEntityHandler<T>();
                    return inboundEntityHandler.PullInboundEntities(requestParams);
                });

                return result;
            }
            catch (NoInternetConnection)
            {
                // Lost connectivity is rethrown as is, without the notifications that every other
                // failure gets below.
                throw;
            }
            catch (System.Exception ex)
            {
                owner.Broadcast(new NotificationMessage($"PullEntity.{typeof(T).ToString()} threw an exception", true));
                owner.Broadcast(new NotificationMessage(ex, nameof(GetAll)));

                throw;
            }
        }

        /// <summary>
        /// The returned task finishes once the save succeeds or fails, and faults when the save
        /// reports an error.
        /// </summary>
        public async Task Save<T>(T data) where T : IMobileEntity, new()
        {
            // The task completes only when the save message invokes one of its callbacks: success
            // sets the result, and failure faults the task with the reported message.
            var taskCompletionSource = new TaskCompletionSource<bool>();
            var saveMessage = new SaveEntityMessage<T>(data, 
            () => taskCompletionSource.SetResult(true),
            message => taskCompletionSource.SetException(new System.Exception(message)));

            await Task.Run(() => owner.Broadcast(saveMessage));
            await taskCompletionSource.Task;
        }
    }
}
