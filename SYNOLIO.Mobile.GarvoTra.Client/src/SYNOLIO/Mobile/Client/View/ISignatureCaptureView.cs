/*
 * View contract for signature capture: the controller sets the title, signer details, foreground
 * and background colours and terms, then reads the signature back both as PointF points and as
 * bitmap bytes.
 */
using System.Drawing;

namespace SYNOLIO.Mobile.Client.View
{
    public interface ISignatureCaptureView : IView
    {
        Action Save { get; set; }
        Action CloseView { get; set; }
        void SetTitle(string title);
        void SetSigningForDetails(List<string> signingForDetails);
        void SetColours(MobileColour foreground, MobileColour background);
        void SetTermsAndConditions(string content);
        PointF[] SignaturePoints { get; }
        byte[] GetSignatureBitmap();
    }
}
