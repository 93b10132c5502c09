using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Street;

/// <summary>
/// Street job pages also serve as the material and no-weight-reason views.
/// </summary>
public interface IStreetJobContext : GarvoTra.Client.View.IMaterialView, GarvoTra.Client.View.INoWeightReasonView
{
    CollectionJobEntity StreetJob { get; }

    /*
     * Read-only version of DisposalSite to simplify fragment components during VM update
     */
    DisposalSupplierSiteEntity DisposalSite { get; }
}
