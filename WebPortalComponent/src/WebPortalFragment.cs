/*
 * Defines an AndroidX fragment for the web portal whose map operations go through a host-supplied
 * IGateway.
 */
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
    public class WebPortalFragment : Fragment
    {
        public IGateway Gateway { get; set; }

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so this one must
        /// stay.
        /// </summary>
        public WebPortalFragment()
        {
        }

        /// <summary>
        /// Each operation reports through onSuccess with a result object, or through onError with a
        /// string.
        /// </summary>
        public interface IGateway
        {
            void SetMapCenter(Action<object> onSuccess, SetMapCenterInput centerInput, Action<string> onError);
            void SetMapExternalOrders(Action<object> onSuccess, List<ExternalOrder> externalOrders, Action<string> onError);
            void ZoomAndHighlightOrder(Action<object> onSuccess, ZoomAndHighlightOrderInput zoomAndHighlightOrderInput, Action<string> onError);
        }

        internal void Configure(GuidedNavigationConfig guidedNavigationConfig, LogonInfo logonInfo ,string v)
        {

        }
    }

}
