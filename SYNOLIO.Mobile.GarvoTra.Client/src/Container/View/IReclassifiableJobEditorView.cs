/*
 * Contract for a view that lists reclassify actions, returns the chosen one and exposes a
 * Reclassify hook.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IReclassifiableJobEditorView
    {
        Action Reclassify { get; set; }

        void SetReclassifyActions(IList<ActionEntity> actions);
        ActionEntity GetReclassifyAction();
    }
}
