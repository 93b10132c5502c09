/*
 * Login checks against the mobile entity service. In demo mode both methods report success without
 * contacting the service. Otherwise they open a service client with the configured login timeout,
 * ask it about the token, and dispose it afterwards. A null token gives a failure result without a
 * service call.
 */
using System;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.ServiceRef;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client.Sync.WebService
{
    public class WcfUtils
    {
        public static bool CanLogin(AuthenticationToken authToken, string webServiceUrl, string deviceUniqueIdentifier, string deviceFriendlyName)
        {
            if (ApplicationManager.Instance.IsDemo)
            {
                return true;
            }

            // LoginTimeout values below 1 become -1, so 0 gives -1 and 30000 stays 30000.
            var timeoutMs =
                ApplicationManager.Instance.GetConfiguration().LoginTimeout < 1 ?
                -1 :
                ApplicationManager.Instance.GetConfiguration().LoginTimeout;

            // The client is created, and disposed, even when the token is null.
            using (var service = new MobileEntityService(webServiceUrl, timeoutMs))
            {
                var result = false;
                if (authToken != null)
                {
                    result = service.IsAuthTokenValid(authToken, deviceUniqueIdentifier, deviceFriendlyName);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns (true, "", 0) in demo mode, (false, "", 0) for a null token, and otherwise
        /// whatever GetLoginResponse returns.
        /// </summary>
        public static Tuple<bool, string, int> CanLoginWithToken(AuthenticationToken authToken, string webServiceUrl, string deviceUniqueIdentifier, string deviceFriendlyName)
        {
            if (ApplicationManager.Instance.IsDemo)
            {
                return new Tuple<bool, string, int>(true, string.Empty, 0);
            }

            var timeoutMs =
                ApplicationManager.Instance.GetConfiguration().LoginTimeout < 1 ?
                -1 :
                ApplicationManager.Instance.GetConfiguration().LoginTimeout;


            using (var service = new MobileEntityService(webServiceUrl, timeoutMs))
            {
                var result = new Tuple<bool, string, int>(false, string.Empty, 0);
                if (authToken != null)
                {
                    result = service.GetLoginResponse(authToken, deviceUniqueIdentifier, deviceFriendlyName);
                }

                return result;
            }
        }
    }
}
