/*
 * Non-generic base for the Web API clients: it owns the single HttpClient that every contract
 * implementation borrows, set up with the service URL as base address, a 30-second timeout and a
 * JSON-only Accept header, and Dispose disposes it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract;
using System.Linq;

namespace SYNOLIO.Mobile.Client.WebApi
{
    public class ServiceClient : IDisposable
    {
        public static string GetBaseUrl(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            if(url.Count(c => c == '/') > 2)
            {
                var index = url.LastIndexOf('/');

                if (index > 0)
                {
                    return url.Substring(0, index + 1);
                }
            }

            return url;
        }

        public TimeSpan Timeout
        {
            get { return Client.Timeout; }
            // HttpClient lets Timeout change only before its first request is sent; after that the
            // setter throws InvalidOperationException.
            set { Client.Timeout = value; }
        }

        protected HttpClient Client { get; }

        public ServiceClient(string webServiceUrl)
        {
            Client = new HttpClient();
            // new Uri throws for a null URL and for a malformed or relative one.
            Client.BaseAddress = new Uri(webServiceUrl);

            Client.Timeout = TimeSpan.FromSeconds(30);
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public void Dispose()
        {
            Client.Dispose();
        }
    }
}
