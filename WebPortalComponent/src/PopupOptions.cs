/*
 * Popup flags for an ExternalOrder: hover, close on click, auto close.
 */
using System.Security.Cryptography.X509Certificates;

namespace WebPortalComponent
{
    public class PopupOptions
    {
        public bool OnHover { get; set; }
        public bool closeOnClick;
        public bool autoClose;
    }
}
