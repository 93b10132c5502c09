#region using

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Wcf;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using GarvoTra.Server.Wcf.ServiceReference;

#endregion

namespace SYNOLIO.Mobile.GarvoTra.Client;

/// <summary>
///     Provides a service for communicating with the mobile WCF service.
/// </summary>
public class GarvoTraService : WcfServiceCommunicator<IGarvoTraService>
{
    #region Construction/Destruction

    /// <summary>
    ///     Initialises a new instance of the <see cref="GarvoTraService" /> class.
    /// </summary>
    /// <param name="webServiceUrl">The URL of the WCF service.</param>
    /// <param name="requestTimeout">The number of milliseconds to wait for a response from the WCF service.</param>
    public GarvoTraService(string webServiceUrl, int requestTimeout)
        : base(webServiceUrl, ApplicationManager.Instance.GetConfiguration().RegisterDeviceTimeout,
               ApplicationManager.Instance.GetConfiguration().RegisterDeviceTimeout, ApplicationManager.Instance.GetConfiguration().EntityUploadTimeout,
               ApplicationManager.Instance.GetConfiguration().EntityDownloadTimeout, new EndpointAddress(webServiceUrl))
    {
        // Only the receive timeout comes from requestTimeout, read as milliseconds. The other
        // timeouts passed to the base come from the application configuration, so a value of 5000
        // here means a five-second wait for replies only.
        SetReceiveTimeout(TimeSpan.FromMilliseconds(requestTimeout));
        // The binding is chosen by name after the receive timeout is set.
        SetBindingName("GarvoTraEntityServiceBinding");
    }

    #endregion

    /// <summary>
    /// Get Inventory Validation List
    /// </summary>
    public string GetInventoryValidationList(AuthenticationToken authToken, string deviceGuid, string appVersion, string typeFullName, string currentVersion)
    {
        var getParameters = new GetInventoryValidationRequestParameters
                            {
                                DeviceGuid = deviceGuid, 
                                ApplicationVersion = appVersion, 
                                TypeFullName = typeFullName, 
                                CurrentVersion = currentVersion
                            };

        // The list comes back as a string from the service call run through PerformOperation. The
        // parameter object is captured by the lambda, so it must be fully filled in before this
        // call.
        return PerformOperation(client => client.GetInventoryValidationList(authToken, getParameters));
    }
    
    /// <summary>
    /// Notify Inventory Validation List Received
    /// </summary>
    public void NotifyInventoryValidationListReceived(AuthenticationToken authToken, string deviceGuid, string appVersion, string typeFullName, string currentVersion)
    {
        // This carries the same device, application version, type and version values as the
        // request, so the confirmation describes the same list that was fetched.
        var getParameters = new NotifyInventoryValidationRequestParameters
                            {
                                DeviceGuid = deviceGuid, 
                                ApplicationVersion = appVersion, 
                                TypeFullName = typeFullName, 
                                CurrentVersion = currentVersion
                            };

        var notifyRequestParameters = getParameters;

        // This returns nothing. Any failure surfaces only through PerformOperation.
        PerformOperation(client => client.NotifyInventoryValidationListReceived(authToken, notifyRequestParameters));
    }
}
