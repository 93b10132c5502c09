/*
 * HTTP client for the client-installer download endpoint. Head and Get each run through the
 * inherited PerformOperationAsync, which creates a fresh ClientImplementation bound to the
 * caller's token and disposes it afterwards. ClientImplementation sends a HEAD or GET to the route
 * prefix with the parameters as a query string, adds a byte Range header when resuming from an
 * offset, and returns the raw response as soon as the headers arrive. Get wraps that response in a
 * StreamContentResponse before the implementation is disposed.
 */
using System;
using System.Threading;
using System.Net.Http;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract;
using System.Threading.Tasks;
using System.Net.Http.Headers;

namespace SYNOLIO.Mobile.Client.WebApi.ClientInstaller
{
    public class ServiceClient : Mobile.Client.WebApi.ServiceClient<IService>
    {
        public ServiceClient(string webServiceUrl)
            : base(webServiceUrl)
        {
        }

        protected override IService GetContractImplementation()
        {
            // Used by the synchronous PerformOperation overloads; with no caller token, its
            // requests are cancelled when the implementation is disposed.
            return new ClientImplementation(Client, typeof(IService));
        }

        protected override IService GetAsyncContractImplementation(CancellationToken cancelToken)
        {
            return new ClientImplementation(Client, typeof(IService), cancelToken);
        }

        public async Task<HttpResponseMessage> Head(GetRequestParameters requestParams, CancellationToken cancelToken)
        {
            // The HttpResponseMessage reaches the caller undisposed, so the caller owns it.
            return await PerformOperationAsync(async client => await client.Head(requestParams), cancelToken);
        }

        public async Task<StreamContentResponse> Get(GetRequestParameters requestParams, CancellationToken cancelToken)
        {
            return await PerformOperationAsync<StreamContentResponse>(
                async op =>
                    {
                        var response = await op.Get(requestParams);
                        // The conversion runs inside the operation, so it finishes before
                        // PerformOperationAsync disposes the implementation in its finally block.
                        return (await StreamContentResponse.CreateFromResponse(response));
                    },
                cancelToken
            );
        }

        private class ClientImplementation : BaseClientImplementation, IService
        {
            public ClientImplementation(HttpClient client, Type contractType)
                : base(client, contractType) { }

            public ClientImplementation(HttpClient client, Type contractType, CancellationToken cancelToken)
                : base(client, contractType, cancelToken) { }

            public async Task<HttpResponseMessage> Get(GetRequestParameters parameters)
            {
                return await Get(parameters, false);
            }

            public async Task<HttpResponseMessage> Head(GetRequestParameters parameters)
            {
                return await Get(parameters, true);
            }

            protected async Task<HttpResponseMessage> Get(GetRequestParameters parameters, bool headRequest)
            {
                var cancelToken = CancelToken ?? DisposalCancelTokenSource.Token;

                // Unlike GetRequest, this always adds "?" and a query string, so parameters must
                // not be null, and IRelativeUriRequest is not checked.
                using (var request = new HttpRequestMessage(headRequest ? HttpMethod.Head : HttpMethod.Get, GetRoutePrefix() + "?" + GetObjectAsQueryString(parameters)))
                {
                    // An offset of 0 or less sends no Range header. Offset 1000 sends "Range:
                    // bytes=1000-", an open range from byte 1000 to the end. A new request has no
                    // Range yet, so the first branch creates one.
                    if (parameters.Offset > 0)
                    {
                        request.Headers.Range = request.Headers.Range != null ?
                            request.Headers.Range :
                            new RangeHeaderValue();

                        request.Headers.Range.Ranges.Add(new RangeItemHeaderValue(parameters.Offset, null));
                        request.Headers.Range.Unit = "bytes";
                    }

                    // With ResponseHeadersRead, SendAsync completes once the headers arrive and
                    // leaves the body to be read as a stream; the using block disposes only the
                    // request, not the response.
                    var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancelToken);

                    // A 206 Partial Content reply to a ranged request counts as success, and any
                    // non-2xx status throws HttpRequestException.
                    response.EnsureSuccessStatusCode();

                    return response;
                }
            }
        }
    }
}
