/*
 * The single member marks a manually rejected route visit.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Network
{
    public enum ErrorMessageType
    {
        RouteVisitManuallyRejectedMessage
    }
}
