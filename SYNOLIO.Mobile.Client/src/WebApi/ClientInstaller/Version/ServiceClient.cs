/*
 * Web API client for the installer version endpoint. Its ClientImplementation answers both
 * contract Get overloads through the base GetRequest, which builds the URL from the route prefix
 * and the parameters' properties and then deserializes the JSON reply. GetRequestParameters yields
 * a sequence of strings and GetLatestRequestParameters a single string. Callers reach them through
 * the inherited operation methods, which create and dispose one implementation per call.
 */
using System;
using System.Threading;
using System.Net.Http;
using Newtonsoft.Json;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.Version;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.WebApi.ClientInstaller.Version
{
    public class ServiceClient : Mobile.Client.WebApi.ServiceClient<IService>
    {
        protected override IService GetContractImplementation()
        {
            return new ClientImplementation(Client, typeof(IService));
        }

        protected override IService GetAsyncContractImplementation(CancellationToken cancelToken)
        {
            return new ClientImplementation(Client, typeof(IService), cancelToken);
        }

        public ServiceClient(string webServiceUrl)
            : base(webServiceUrl)
        {
            
        }

        private class ClientImplementation : BaseClientImplementation, IService
        {
            public ClientImplementation(HttpClient client, Type contractType)
                : base(client, contractType) { }

            public ClientImplementation(HttpClient client, Type contractType, CancellationToken cancelToken)
                : base(client, contractType, cancelToken) { }

            public async Task<IEnumerable<string>> Get(GetRequestParameters parameters)
            {
                // The overload is picked at compile time by parameter type; for this one the JSON
                // body must be an array of strings, and for the next a single JSON string.
                return await GetRequest<IEnumerable<string>>(parameters);
            }

            public async Task<string> Get(GetLatestRequestParameters parameters)
            {
                return await GetRequest<string>(parameters);
            }
        }
    }
}
