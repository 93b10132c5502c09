using System.Net.Http;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller
{
    /// <summary>
    /// Client installer web api
    /// </summary>
    public interface IService : IServiceContract
    {
        /// <summary>
        /// Check to see if installer is valid for given request until
        /// </summary>
        Task<HttpResponseMessage> Head(GetRequestParameters requestParams);

        /// <summary>
        /// Get full installer for given request
        /// </summary>
        Task<HttpResponseMessage> Get(GetRequestParameters requestParams);
    }
}
