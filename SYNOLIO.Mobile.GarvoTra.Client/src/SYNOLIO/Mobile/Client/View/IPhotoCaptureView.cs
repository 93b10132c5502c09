/*
 * View contract for taking a photo: the view shows it from raw bytes and exposes take, save and
 * close callbacks.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IPhotoCaptureView : IView
    {
        Action TakePhoto { get; set; }
        Action Save { get; set; }
        Action CloseView { get; set; }
        void SetPhoto(byte[] photo);
    }
}
