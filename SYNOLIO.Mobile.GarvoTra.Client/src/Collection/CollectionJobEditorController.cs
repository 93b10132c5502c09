/*
 * Binds the generic collection job editor controller to ICollectionJobEditorView, so concrete
 * editors can derive without naming a view type.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection;

public abstract class CollectionJobEditorController : CollectionJobEditorController<ICollectionJobEditorView>
{
    /// <summary>
    /// Forwards both dependencies unchanged to the generic base and adds nothing else.
    /// </summary>
    protected CollectionJobEditorController(IBroadcastController broadcastController, IToaster toaster)
        : base(broadcastController, toaster)
    {
    }
}
