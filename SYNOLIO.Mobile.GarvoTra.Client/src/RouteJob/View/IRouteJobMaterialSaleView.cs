/*
 * Material sale route job view; adds no members to IRouteJobView.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobMaterialSaleView : IRouteJobView
    {
    }
}
