/*
 * Base for the Web API contract implementations: it holds an HttpClient, the contract type used to
 * derive the route, and a cancellation source that Dispose trips. GetRequest builds a GET URL from
 * the route prefix, an optional relative path and the request object's properties written as a
 * query string. It sends the request, requires a success status and hands the response to
 * ConvertContentResponse, which deserializes JSON into T. Each request uses the caller's
 * CancelToken when one was given at construction and otherwise the token of
 * DisposalCancelTokenSource, so disposing the object cancels only the requests started without a
 * caller token.
 */
using System;
using System.Threading;
using System.Net.Http;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.WebApi
{
    internal abstract class BaseClientImplementation : IDisposable
    {
        protected HttpClient Client { get; }
        protected Type ContractType { get; }
        protected CancellationTokenSource DisposalCancelTokenSource { get; }
        protected CancellationToken? CancelToken { get; }

        protected BaseClientImplementation(HttpClient client, Type contractType)
        {
            Client = client;
            ContractType = contractType;
            DisposalCancelTokenSource = new CancellationTokenSource();
            CancelToken = null;
        }

        protected BaseClientImplementation(HttpClient client, Type contractType, CancellationToken cancelToken)
            : this(client, contractType)
        {
            CancelToken = cancelToken;
        }

        protected async Task<T> GetRequest<T>()
        {
            // Passing null skips both the relative path and the query string, so the URL is just
            // the route prefix.
            return await GetRequest<T>(null);
        }

        protected async Task<T> GetRequest<T>(object requestParams)
        {
            var cancelToken = CancelToken ?? DisposalCancelTokenSource.Token;

            string url = GetRoutePrefix();

            // The relative path is added before the query string; with prefix "api/orders",
            // RelativeUri "42" and query string "Id=7", the URL becomes "api/orders/42?Id=7".
            if (requestParams is IRelativeUriRequest)
            {
                url += "/" + ((IRelativeUriRequest)(requestParams)).RelativeUri;
            }

            if (requestParams != null)
            {
                url += "?" + GetObjectAsQueryString(requestParams);
            }

            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                var response = await Client.SendAsync(request, cancelToken);

                // Throws HttpRequestException on any non-2xx status, so ConvertContentResponse
                // only ever sees successful responses.
                response.EnsureSuccessStatusCode();
                return await ConvertContentResponse<T>(response, cancelToken);
            }
        }

        protected virtual string GetRoutePrefix()
        {
            return RoutePrefix.GenerateFromServiceInterface(ContractType, "WebApi.ServiceContract");
        }

        protected string GetObjectAsQueryString(object requestParams)
        {
            System.Collections.Generic.List<string> stringBuilder 
                = new System.Collections.Generic.List<string>();

            // Only public instance properties with both a getter and a setter are sent, each
            // turned into text by ToString, so a null property value throws. The order follows
            // GetProperties, which .NET does not guarantee. Example: Name "a b" and Count 3 give
            // "Name=a+b&Count=3", because WebUtility.UrlEncode writes spaces as +.
            foreach (PropertyInfo prop in requestParams.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    string stringValue = prop.GetValue(requestParams).ToString();

                    stringBuilder.Add(prop.Name + "=" + System.Net.WebUtility.UrlEncode(stringValue));
                }
            }

            return string.Join("&", stringBuilder);
        }

        protected async Task<T> ConvertContentResponse<T>(HttpResponseMessage response, CancellationToken cancelToken)
        {
            // ReadAsStringAsync below takes no token, so this is the last point at which
            // cancellation is checked.
            cancelToken.ThrowIfCancellationRequested();
            string contentDataType = response.Content.Headers.ContentType?.MediaType;

            if (contentDataType == null)
            {
                throw new ArgumentException("Response missing Content-Type header", "response");
            }

            // The match ignores case and looks for a substring, so "application/json" or any media
            // type containing "json" is deserialized, and every other type throws
            // NotImplementedException.
            if (contentDataType.ToLower().Contains("json"))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }

            throw new NotImplementedException("Response Content-Type '" + contentDataType + "' not supported");
        }

        public void Dispose()
        {
            // Only cancels; it disposes neither Client, which the owning ServiceClient creates and
            // disposes, nor the token source.
            DisposalCancelTokenSource.Cancel();
        }
    }
}
