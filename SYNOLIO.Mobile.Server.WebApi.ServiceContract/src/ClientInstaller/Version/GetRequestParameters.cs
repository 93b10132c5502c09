/*
 * Carries only the client platform for a request that lists installer versions.
 */
using System;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.Version
{
    public class GetRequestParameters
    {
        /// <summary>
        /// Client platform.
        /// </summary>
        public ClientPlatform Platform { get; set; }
    }
}
