using Android.Content;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    /// <summary>
    /// Groups of container work items waiting for disposal, shown like the service work items with
    /// the job's default asset tracking.
    /// </summary>
    public class DisposalWorkAdapter : ServiceWorkAdapter
    {
        public DisposalWorkAdapter(Context context, AssetTrackingType defaultAssetTracking) : base(context)
        {
            SetAssetTrackingType(defaultAssetTracking);
        }
    }
}
