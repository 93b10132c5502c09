/*
 * Extends the reason selector with photo handling for a container work item. The view raises
 * TakePhoto and DeletePhoto and exposes the photos it currently holds.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IContainerWorkItemReasonSelectorView : IReasonSelectorView
    {
        Action TakePhoto { get; set; }
        Action<ImageFile> DeletePhoto { get; set; }
        void SetContainerWorkItem(ContainerWorkEntity containerItem);
        IList<ImageFile> photos { get; }
        void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType);
    }
}
