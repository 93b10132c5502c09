/*
 * Job editing screen split into pages for the job, the images, the customer signature and the
 * driver signature, which the Activate methods switch between. User actions come back through
 * callbacks, including a reason for each signature that cannot be captured. The view is filled
 * with the job, its photos and the no-signature reasons.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IJobEditorView : IView
    {
        Action Cancel { get; set; }
        Action Save { get; set; }
        Action TakePhoto { get; set; }
        Action CaptureCustomerSignature { get; set; }
        Action CaptureDriverSignature { get; set; }
        Action<ReasonEntity> NoCustomerSignatureReasonSelected { get; set; }
        Action<ReasonEntity> NoDriverSignatureReasonSelected { get; set; }
        Action<ImageFile> DeletePhoto { get; set; }
        void ActivateJobPage();
        void ActivateImagesPage();
        void ActivateCustomerSignaturePage();
        void ActivateDriverSignaturePage();
        void SetJob(JobEntity job);
        void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType);
        void SetNoSignatureReasons(IList<ReasonEntity> noSignatureReasons);
    }
}
