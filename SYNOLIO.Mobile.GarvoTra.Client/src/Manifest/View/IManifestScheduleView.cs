/*
 * Schedule view adding two hooks that carry a collection job: opening it for manifesting and
 * running its manifest workflow.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest.View
{
    public interface IManifestScheduleView : IScheduleView
    {
        Action<CollectionJobEntity> OpenJobForManifest { get; set; }
        Action<CollectionJobEntity> DoManifestJobWorkflow { get; set; }
    }
}
