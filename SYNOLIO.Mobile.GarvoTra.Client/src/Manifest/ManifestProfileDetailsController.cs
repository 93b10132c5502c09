/*
 * Shows one manifest material profile. Attaching the view makes its close event close the
 * controller. Each activation broadcasts a lookup by ManifestProfileId, and the callback passes
 * the found profile to the view.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest;

public class ManifestProfileDetailsController : GarvoTraBaseController<IManifestProfileDetailsView>
{
    /// <summary>
    /// Set this before activation, because OnActivated requests the profile by this id.
    /// </summary>
    public int ManifestProfileId { get; set; }

    public ManifestProfileDetailsController(IBroadcastController broadcastController, IToaster toaster) : base(
        broadcastController, toaster)
    {
    }

    public override void AttachView(IManifestProfileDetailsView viewType)
    {
        var view = View;
        view.CloseAction += OnCloseAction;
    }

    protected override void OnActivated(object? sender, EventArgs e)
    {
        base.OnActivated(sender, e);
        Broadcast(new GetEntityByIdMessage<CustomerSiteManifestMaterialProfileEntity>(ManifestProfileId, false,
            profile =>
            {
                // A null result leaves the view as it was.
                if (profile != null) View.SetProfile(profile);
            }));
    }

    private void OnCloseAction()
    {
        Close();
    }
}
