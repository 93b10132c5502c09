using Android.OS;
using Android.Views;
using AndroidX.Activity;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using SYNOLIO.Mobile.Mapping.Android.GuidedNavigation;
using Java.Interop;
using Newtonsoft.Json;
namespace WebPortalComponent
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    /// <summary>
    /// Fragment that hosts the web map view. Map commands reach it through the Gateway.
    /// </summary>
    public class WebPortalFragment : Fragment
    {
        public IGateway Gateway { get; set; }

        public WebPortalFragment()
        {
        }

        /// <summary>
        /// Commands the host can send to the map. Each takes a success callback first, then its
        /// input, then a callback that receives a string.
        /// </summary>
        public interface IGateway
        {
            void SetMapCenter(Action<object> value1, SetMapCenterInput centerInput, Action<string> value2);
            void SetMapExternalOrders(Action<object> value1, List<ExternalOrder> externalOrders, Action<string> value2);
            void ZoomAndHighlightOrder(Action<object> value1, ZoomAndHighlightOrderInput zoomAndHighlightOrderInput, Action<string> value2);
        }

        /// <summary>
        /// Takes the navigation config, logon info and a string. The body does nothing with them.
        /// </summary>
        internal void Configure(GuidedNavigationConfig guidedNavigationConfig, LogonInfo logonInfo ,string v)
        {

        }
    }

}
