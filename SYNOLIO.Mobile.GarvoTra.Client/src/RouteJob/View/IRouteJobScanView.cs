/*
 * Scan screen hooks: add an expected item, and remove or show collected items by Guid.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobScanView : IRouteJobView
    {
        Action AddExpectedItem { get; set; }
        Action<Guid> RemoveCollectedItem { get; set; }
        Action<Guid> ShowScannedItems { get; set; }
    }
}
