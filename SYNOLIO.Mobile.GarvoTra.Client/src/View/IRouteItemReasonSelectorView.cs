/*
 * Reason selector with a photo gallery for a route item. Its photo callbacks are asynchronous, and
 * the view can show a mandatory-photo message.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemReasonSelectorView : IReasonSelectorView, IPhotoGalleryView
    {
        Func<ImageFile, Task> TakePhoto { get; set; }
        Func<ImageFile, Task> DeletePhoto { get; set; }
        void SetRouteItem(IRouteItemEntity routeItem);
        IList<ImageFile> photos { get; }
        void ShowMandatoryMessage();
    }
}
