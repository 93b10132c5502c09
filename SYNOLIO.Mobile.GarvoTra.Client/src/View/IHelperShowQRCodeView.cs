/*
 * Renders a QR code from the given helper login details.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IHelperShowQRCodeView : IView
    {
        void GenerateQRCode(HelperLoginModel helperDetails);
    }
}
