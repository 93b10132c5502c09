using System.Collections.Generic;
using System.Threading.Tasks;


namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.Version
{
    /// <summary>
    /// Checks Version of client installer
    /// </summary>
    public interface IService : IServiceContract
    {
        /// <summary>
        /// Gets list of client installer version objects
        /// </summary>
        Task<IEnumerable<string>> Get(GetRequestParameters requestParams);

        /// <summary>
        /// Gets currently available version of client installer
        /// </summary>
        Task<string> Get(GetLatestRequestParameters requestParams);
    }
}
