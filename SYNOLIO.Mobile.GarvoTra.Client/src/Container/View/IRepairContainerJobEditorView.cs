/*
 * Part-editable editor for a repair, adding a tag, a serial number and a reclassify hook with its
 * action list and the chosen action.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IRepairContainerJobEditorView : IPartEditableContainerJobView
    {
        Action Reclassify { get; set; }
        void SetTag(string tag);
        void SetSerialNumber(string serialNumber);
        ActionEntity GetReclassifyAction();
        void SetReclassifyActions(IList<ActionEntity> actions);
    }
}
