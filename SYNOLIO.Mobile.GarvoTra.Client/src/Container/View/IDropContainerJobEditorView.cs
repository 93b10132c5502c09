/*
 * Adds to the container job editor a delivered tag and serial number, and hooks for material or
 * container type selection changes.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IDropContainerJobEditorView : IContainerJobEditorView
    {
        void SetDeliveredTag(string tag);
        Action<MaterialEntity> SelectedMaterialChanged { get; set; }
        Action<ContainerTypeEntity> SelectedContainerTypeChanged { get; set; }
        void SetDeliveredSerialNo(string serialNo);
    }
}
