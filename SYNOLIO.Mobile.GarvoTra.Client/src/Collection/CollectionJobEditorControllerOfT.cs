using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection;

/// <summary>
/// Job editor base for collection jobs; the edited job is read as a collection job.
/// </summary>
public abstract class CollectionJobEditorController<ViewType> : JobEditorController<ViewType>
    where ViewType : ICollectionJobEditorView
{
    protected CollectionJobEditorController(IBroadcastController broadcastController, IToaster toaster)
        : base(broadcastController, toaster)
    {
    }

    protected CollectionJobEntity CollectionJob => Job as CollectionJobEntity;
}
