/*
 * Client-side gateway to the mobile entity web service over WCF. Each public method packs its
 * arguments into a request-parameters object, or passes them straight through, and hands a lambda
 * that calls the matching IMobileEntityService operation to the inherited PerformOperation,
 * returning whatever that yields. Construction fixes the endpoint address and all timeouts: the
 * base class gets four timeout values, and the binding it exposes as WebServiceBinding gets its
 * receive, send, close and open timeouts plus a fixed name. The class keeps no fields of its own
 * beyond a constant, so once it is built the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYNOLIO.Mobile.Client.Wcf;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Security;
using SYNOLIO.Mobile.Server.Wcf.ServiceContract;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client
{
    public class MobileEntityService : WcfServiceCommunicator<IMobileEntityService>, IMobileEntityServiceCommunicator
    {
        /// <summary>
        /// Uses DefaultTimeout (120000 ms, two minutes) for all four base timeouts and for every
        /// binding timeout.
        /// </summary>
        public MobileEntityService(string webServiceUrl)
            : base(webServiceUrl, DefaultTimeout, DefaultTimeout, DefaultTimeout, DefaultTimeout, new EndpointAddress(webServiceUrl))
        {
            // These run after the base constructor has finished, so they replace any binding
            // timeouts it applied; each one is 120000 ms, which is two minutes.
            WebServiceBinding.ReceiveTimeout = TimeSpan.FromMilliseconds(DefaultTimeout);
            WebServiceBinding.SendTimeout = TimeSpan.FromMilliseconds(DefaultTimeout);
            WebServiceBinding.CloseTimeout = TimeSpan.FromMilliseconds(DefaultTimeout);
            WebServiceBinding.OpenTimeout = TimeSpan.FromMilliseconds(DefaultTimeout);
            WebServiceBinding.Name = "MobileEntityServiceBinding";
        }

        /// <summary>
        /// Takes the four base timeouts from the application configuration, not from
        /// requestTimeout: RegisterDeviceTimeout fills the first two, then EntityUploadTimeout and
        /// EntityDownloadTimeout, and the configuration is fetched once per argument, four calls in
        /// all. requestTimeout, in milliseconds, drives only the binding timeouts below; for
        /// example, 30000 gives each binding timeout 30 seconds.
        /// </summary>
        public MobileEntityService(string webServiceUrl, int requestTimeout)
            : base(webServiceUrl, ApplicationManager.Instance.GetConfiguration().RegisterDeviceTimeout,
            ApplicationManager.Instance.GetConfiguration().RegisterDeviceTimeout,
            ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout,
            ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout,
            new EndpointAddress(webServiceUrl))
        {
            WebServiceBinding.ReceiveTimeout = TimeSpan.FromMilliseconds(requestTimeout);
            WebServiceBinding.SendTimeout = TimeSpan.FromMilliseconds(requestTimeout);
            WebServiceBinding.CloseTimeout = TimeSpan.FromMilliseconds(requestTimeout);
            WebServiceBinding.OpenTimeout = TimeSpan.FromMilliseconds(requestTimeout);
            WebServiceBinding.Name = "MobileEntityServiceBinding";
        }

        /// <summary>
        /// It must be a constant or static to appear in the first constructor's base-call
        /// arguments, because those are evaluated before the instance exists.
        /// </summary>
        public const int DefaultTimeout = 120000;

        /// <summary>
        /// Only the device identifier and friendly name go into the parameters object;
        /// ApplicationVersion is not set here.
        /// </summary>
        public bool IsAuthTokenValid(AuthenticationToken authToken, string deviceUniqueIdentifier, string deviceFriendlyName)
        {
            MobileRequestParameters mobileBaseParameters = new MobileRequestParameters()
                                                                {
                                                                    DeviceGuid = deviceUniqueIdentifier,
                                                                    DeviceFriendlyName = deviceFriendlyName
                                                                };

            return PerformOperation(client => client.IsAuthTokenValid(authToken, mobileBaseParameters));
        }
        

        /// <summary>
        /// Builds the same parameters as IsAuthTokenValid; the tuple comes back from the service
        /// unchanged, and nothing here interprets its three items.
        /// </summary>
        public Tuple<bool, string, int> GetLoginResponse(AuthenticationToken authToken, string deviceUniqueIdentifier, string deviceFriendlyName)
        {
            MobileRequestParameters mobileBaseParameters = new MobileRequestParameters()
                                                                {
                                                                    DeviceGuid = deviceUniqueIdentifier,
                                                                    DeviceFriendlyName = deviceFriendlyName
                                                                };

            return PerformOperation(client => client.GetLoginResponse(authToken, mobileBaseParameters));
        }

        /// <summary>
        /// additionalIdentifier is forwarded untouched as an object, and the returned XML string is
        /// not parsed here.
        /// </summary>
        public string GetEntitiesAsXml(AuthenticationToken authToken, string deviceGuid, string appVersion, string typeFullName,
            object additionalIdentifier)
        {
            GetRequestParameters requestParameters
                = new GetRequestParameters()
                            {
                                DeviceGuid = deviceGuid,
                                ApplicationVersion = appVersion,
                                TypeFullName = typeFullName,
                                AdditionalIdentifier = additionalIdentifier
                            };

            return PerformOperation(client => client.GetEntitiesAsXml(authToken, requestParameters));
        }

        /// <summary>
        /// Returns nothing; the identifiers array travels with device, version and type name in one
        /// NotifyRequestParameters object.
        /// </summary>
        public void NotifyReceived(AuthenticationToken authToken, string deviceGuid, string appVersion, string typeFullName, object[] identifiers)
        {
            NotifyRequestParameters notifyRequestParameters
                = new NotifyRequestParameters()
                {
                    DeviceGuid = deviceGuid,
                    ApplicationVersion = appVersion,
                    TypeFullName = typeFullName,
                    Identifiers = identifiers
                };

            PerformOperation(client => client.NotifyReceived(authToken, notifyRequestParameters));
        }

        /// <summary>
        /// Passes the arguments straight through without a parameters object and adds a literal
        /// true as the fourth argument of the service call.
        /// </summary>
        public bool IsApiAvailable(AuthenticationToken authToken, string device, string appVersion)
        {
            return PerformOperation(client => client.IsApiAvailable(authToken, device, appVersion, true));
        }

        /// <summary>
        /// objectsAsXml is forwarded as an already-serialized string; this method neither builds
        /// nor checks the XML.
        /// </summary>
        public void SaveEntities(AuthenticationToken authToken, string deviceGuid, string appVersion, string objectsAsXml)
        {
            SaveRequestParameters saveRequestParameters = new SaveRequestParameters
                                                                     {
                                                                         DeviceGuid = deviceGuid,
                                                                         ApplicationVersion = appVersion,
                                                                         ObjectsAsXml = objectsAsXml
                                                                     };

            this.PerformOperation(client => client.SaveEntities(authToken, saveRequestParameters));
        }

        /// <summary>
        /// Unlike most calls here it sends no authentication token; the file bytes go inside
        /// SaveFileRequestParameters, and the service's string result is returned.
        /// </summary>
        public string SaveStatusFile(string deviceGuid, string appVersion, string applicationName, byte[] fileContent)
        {
            SaveFileRequestParameters saveFileRequestParameters = new SaveFileRequestParameters()
                                                                       {
                                                                           DeviceGuid = deviceGuid,
                                                                           ApplicationVersion = appVersion,
                                                                           ApplicationName = applicationName,
                                                                           FileContent = fileContent
                                                                       };

            return PerformOperation(client => client.SaveStatusFile(saveFileRequestParameters));
        }

        /// <summary>
        /// Takes no arguments, so the service gets no token or device data; the bool result is
        /// returned unchanged.
        /// </summary>
        public bool ProbeConnection()
        {
            return this.PerformOperation(x => x.ProbeConnection());
        }

        /// <summary>
        /// Includes the auth token and the version but not DeviceFriendlyName, whereas
        /// PerformERPDiagnostics below sends the friendly name and no token.
        /// </summary>
        public IList<SystemDiagnosticsTestEntity> PerformMobileServiceDiagnostics(AuthenticationToken authToken, string deviceGuid, string appVersion)
        {
            MobileRequestParameters mobileRequestParameters = new MobileRequestParameters()
                                                                   {
                                                                       DeviceGuid = deviceGuid,
                                                                       ApplicationVersion = appVersion
                                                                   };

            return PerformOperation(client => client.PerformMobileServiceDiagnostics(authToken, mobileRequestParameters));
        }

        public IList<SystemDiagnosticsTestEntity> PerformERPDiagnostics(string deviceGuid, string appVersion, string deviceFriendlyName)
        {
            MobileRequestParameters mobileRequestParameters = new MobileRequestParameters()
                                                                   {
                                                                       DeviceGuid = deviceGuid,
                                                                       ApplicationVersion = appVersion,
                                                                       DeviceFriendlyName = deviceFriendlyName
                                                                   };

            return this.PerformOperation(client => client.PerformERPDiagnostics(mobileRequestParameters));
        }

        /// <summary>
        /// Only DeviceGuid is filled in, so no token or version is sent.
        /// </summary>
        public IList<SystemDiagnosticsTestEntity> PerformFeaturesEnabledDiagnostics(string deviceGuid)
        {
            MobileRequestParameters mobileRequestParameters = new MobileRequestParameters()
            {
                DeviceGuid = deviceGuid
            };

            return this.PerformOperation(client => client.PerformFeaturesEnabledDiagnostics(mobileRequestParameters));
        }

        /// <summary>
        /// The client-side name differs from the service operation: fileName goes to
        /// GetMobileBackupUploadUrl.
        /// </summary>
        public string GetUploadUrl(string fileName)
        {
            return this.PerformOperation(client => client.GetMobileBackupUploadUrl(fileName));
        }

        public MobileSettings GetMobileSettings()
        {
            return this.PerformOperation(client => client.GetMobileSettings());
        }

        /// <summary>
        /// deviceId and lastCommandId are passed straight through without a parameters object.
        /// </summary>
        public List<RemoteCommand> GetCommands(AuthenticationToken authToken, string deviceId, string lastCommandId)
        {
            return this.PerformOperation(client => client.GetCommands(authToken, deviceId, lastCommandId));
        }
    }
}
