/*
 * Manifest label editor filled with container types, manifest container types and units. It is
 * given a label to edit and returns it through GetLabel, and Save passes the label with a bool
 * flag.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManifestEditView : IView
    {
        Action Cancel { get; set; }
        Action<ManifestLabelEntity, bool> Save { get; set; }
        void SetContainerTypes(IList<ContainerTypeEntity> containerTypes);
        void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes);
        void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure);
        void SetLabel(ManifestLabelEntity label);
        ManifestLabelEntity GetLabel();
    }
}
