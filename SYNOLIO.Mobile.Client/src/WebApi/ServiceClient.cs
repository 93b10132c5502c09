/*
 * Generic layer that runs a caller's lambda against a contract implementation supplied by the
 * subclass. Every call creates a new implementation, through GetContractImplementation for
 * synchronous calls and through GetAsyncContractImplementation with the caller's token for async
 * ones. The implementation is disposed in a finally block whether the lambda returns or throws.
 * All implementations share the HttpClient owned by the non-generic base.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract;

namespace SYNOLIO.Mobile.Client.WebApi
{
    public abstract class ServiceClient<TContract> : ServiceClient
    {
        public ServiceClient(string webServiceUrl)
            : base(webServiceUrl)
        {
        }

        protected abstract TContract GetContractImplementation();

        protected abstract TContract GetAsyncContractImplementation(CancellationToken cancelToken);

        /// <summary>
        /// Perform an operation on the web api proxy service.
        /// </summary>
        public void PerformOperation(Action<TContract> client)
        {
            var clientInstance = GetContractImplementation();

            try
            {
                client(clientInstance);
            }
            finally
            {
                DisposeImplementation(clientInstance);
            }
        }

        /// <summary>
        /// Performs an operation and returns the result (intended for Get operations)
        /// </summary>
        public ReturnType PerformOperation<ReturnType>(Func<TContract, ReturnType> client)
        {
            // A Task result is refused because the finally block would dispose the implementation
            // before the task completed; for implementations built on BaseClientImplementation
            // without a caller token, that disposal cancels their requests.
            if (typeof(System.Threading.Tasks.Task).IsAssignableFrom(typeof(ReturnType)))
            {
                throw new ArgumentException("ReturnType should not be a Task. Use PerformOperationAsync instead.");
            }

            var clientInstance = GetContractImplementation();

            try
            {
                return client(clientInstance);
            }
            finally
            {
                DisposeImplementation(clientInstance);
            }
        }

        /// <summary>
        /// Perform an operation async on the web api proxy service.
        /// </summary>
        public async Task PerformOperationAsync(Func<TContract, Task> asyncClient, CancellationToken cancelToken)
        {
            var implementation = GetAsyncContractImplementation(cancelToken);

            try
            {
                // Awaiting inside try holds off disposal until the asynchronous work has finished
                // or failed.
                await asyncClient(implementation);
            }
            finally
            {
                DisposeImplementation(implementation);
            }
        }

        /// <summary>
        /// Performs an operation and returns the result async (intended for Get operations)
        /// </summary>
        public async Task<ReturnType> PerformOperationAsync<ReturnType>(Func<TContract, Task<ReturnType>> asyncClient,
                                                                        CancellationToken cancelToken)
        {
            var implementation = GetAsyncContractImplementation(cancelToken);

            try
            {
                return await asyncClient(implementation);
            }
            finally
            {
                DisposeImplementation(implementation);
            }
        }

        private void DisposeImplementation(TContract implementation)
        {
            // An implementation that is not IDisposable is simply dropped; the as-cast cannot give
            // null here because the is-check has passed.
            if (implementation is IDisposable)
            {
                (implementation as IDisposable).Dispose();
            }
        }
    }
}
