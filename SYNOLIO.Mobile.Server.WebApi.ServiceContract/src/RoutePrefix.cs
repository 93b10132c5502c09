using System;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract
{
    /// <summary>
    /// Builds a URL route prefix from the namespace path that sits between a base namespace and the
    /// service interface name.
    /// </summary>
    public class RoutePrefix
    {
        /// <summary>
        /// Generate route for given service interface
        /// </summary>
        public static string GenerateFromServiceInterface<TServiceInterface>()
        {
            return GenerateFromServiceInterface(typeof(TServiceInterface));
        }

        /// <summary>
        /// Generate route for given service interface
        /// </summary>
        public static string GenerateFromServiceInterface(Type iServiceType, string namespaceBase = "WebApi.ServiceContract")
        {
            // Remove namespace base from front of full name, remove interface type name from end, and replace '.' with '/'
            string iEntityServiceTypeFullName = iServiceType.FullName;
            string iEntityServiceTypeName = iServiceType.Name;

            string namespaceBaseFormatted = "." + namespaceBase + ".";
            // The dots on both sides make only a whole namespace segment match, and the first
            // occurrence wins.
            int iEntityServiceTypeStartIndex = iEntityServiceTypeFullName.IndexOf(namespaceBaseFormatted);
            if (iEntityServiceTypeStartIndex < 0)
            {
                throw new InvalidOperationException($"Expected {nameof(iServiceType)} '{iEntityServiceTypeFullName}' to contain {nameof(namespaceBase)} '{namespaceBase}'.");
            }
            string routePrefix = iEntityServiceTypeFullName
                .Substring(iEntityServiceTypeStartIndex + namespaceBaseFormatted.Length).Replace(".", "/");
            // Drops the type name and its leading slash, so
            // "X.WebApi.ServiceContract.ClientInstaller.Version.IService" gives
            // "ClientInstaller/Version".
            return routePrefix.Substring(0, routePrefix.Length - iEntityServiceTypeName.Length - 1);

        }
    }
}
