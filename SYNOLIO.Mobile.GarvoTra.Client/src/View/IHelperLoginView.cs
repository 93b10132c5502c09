/*
 * Reports the parsed helper login model from a QR scan and exposes whether scanning is active.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IHelperLoginView : IView
    {
        bool IsScannerActive { get; }
        Action<HelperLoginModel> ScanQrResult { get; set; }
    }
}
