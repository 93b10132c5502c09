/*
 * Reason selector for a job that also lets the user take and delete photos, and exposes the photos
 * the view currently holds.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IJobReasonSelectorView : IReasonSelectorView
    {
        Action TakePhoto { get; set; }
        Action<ImageFile> DeletePhoto { get; set; }
        void SetJob(JobEntity job);
        IList<ImageFile> photos { get; }
        void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType);
    }
}
