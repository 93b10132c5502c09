/*
 * Marker contract for collection job editors, adding nothing to the job editor view.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.View
{
    public interface ICollectionJobEditorView : IJobEditorView
    {
    }
}
