/*
 * Uploads a file, given an IController as context.
 */
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Sync
{
    public interface IStatusFileUploader
    {
        void UploadFile(IController context);
    }
}
