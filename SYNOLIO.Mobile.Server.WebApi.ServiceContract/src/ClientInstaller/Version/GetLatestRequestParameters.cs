/*
 * Carries the client platform for a request for the latest installer version, and gives "latest"
 * as its relative URI segment.
 */
using System;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.Version
{
    public class GetLatestRequestParameters : IRelativeUriRequest
    {
        /// <summary>
        /// Latest version available on server
        /// </summary>
        public const string RelativeUri = "latest";

        /// <summary>
        /// Client platform.
        /// </summary>
        public ClientPlatform Platform { get; set; }

        #region "IRelativeUriRequest implementation"

        /// <summary>
        /// Explicit implementation lets the interface property share the public constant's name,
        /// which a same-named class member couldn't.
        /// </summary>
        string IRelativeUriRequest.RelativeUri
        {
            get
            {
                return RelativeUri;
            }
        }

        #endregion
    }
}
