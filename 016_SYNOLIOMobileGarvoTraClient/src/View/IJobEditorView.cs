using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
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
