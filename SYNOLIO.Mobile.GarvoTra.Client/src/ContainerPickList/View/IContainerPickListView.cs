/*
 * Shows the container pick list and a start-route button the caller can hide; confirming raises a
 * hook.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList.View
{
    public interface IContainerPickListView : IView
    {
        Action StartRouteConfirmed { get; set; }
        void SetStartRouteButtonVisible(bool visible);
        void SetPickList(IList<ContainerPickListItem> pickList);
    }
}
