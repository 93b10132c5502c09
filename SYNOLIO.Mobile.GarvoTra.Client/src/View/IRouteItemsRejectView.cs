/*
 * Bulk rejection screen for route items. The view reports a sort key with a bool, street and
 * house-number filters, the chosen reason id and the items to reject. It is filled with reasons,
 * streets with the current selection, and the items.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemsRejectView : IView
    {
        Action Cancel { get; set; }
        Action<string, bool> SortBy { get; set; }
        Action<string> FilterByStreet { get; set; }
        Action<HouseNumberEnum> FilterByHouseNumber { get; set; }
        Action<int> ReasonSelected { get; set; }
        Action<List<IRouteItemEntity>> RejectItems { get; set; }
        void SetReasons(List<ReasonEntity> RejectionReasons);
        void SetTitle(bool IsCalloutRejection);
        void SetStreets(List<string> StreetNames, string SelectedStreet);
        void SetItems(IList<IRouteItemEntity> items);
    }
}
