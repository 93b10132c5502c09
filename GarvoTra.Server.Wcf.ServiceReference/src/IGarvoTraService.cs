/*
 * Declares a WCF service contract that adds two token-authenticated operations to the inherited
 * mobile entity service contract.
 */
using SYNOLIO.Security;
using System.ServiceModel;

namespace GarvoTra.Server.Wcf.ServiceReference;

[ServiceContract]
[ServiceKnownType(typeof(AuthenticationToken))]
public interface IGarvoTraService : SYNOLIO.Mobile.Server.Wcf.ServiceContract.IMobileEntityService
{
    /// <summary>
    /// The result crosses the wire as one plain string rather than as a typed data contract.
    /// </summary>
    [OperationContract]
    string GetInventoryValidationList(AuthenticationToken authToken, GetInventoryValidationRequestParameters requestParameters);

    [OperationContract]
    void NotifyInventoryValidationListReceived(AuthenticationToken authToken, NotifyInventoryValidationRequestParameters requestParameters);
}
