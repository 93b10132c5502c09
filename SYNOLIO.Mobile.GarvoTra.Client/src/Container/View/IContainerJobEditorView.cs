/*
 * Editing contract shared by the container job editor views. Set methods fill the pick lists
 * (container types, actions, repair reasons, materials, payment types) and the current selections,
 * and Get methods read those selections back. The Action properties are hooks a caller assigns for
 * the view to invoke on completion, on a scanned barcode or on a location update.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IContainerJobEditorView : IJobEditorView
    {
        Action Complete { get; set; }
        Action<string> BarcodeScanComplete { get; set; }
        Action UpdateActionedJobLocation { get; set; }
        void SetSelectedRepairReason(ReasonEntity selectedRepairReason);
        void SetSelectedAction(ActionEntity selectedAction);
        void SetSelectedMaterial(MaterialEntity selectedMaterial);
        void SetSelectedContainerType(ContainerTypeEntity selectedContainerType);
        ContainerTypeEntity GetSelectedContainerType();
        ReasonEntity GetSelectedRepairReason();
        ActionEntity GetSelectedAction();
        MaterialEntity GetSelectedMaterial();
        void SetContainerTypes(List<ContainerTypeEntity> containerTypes);
        void SetActions(List<ActionEntity> filteredActions);
        void SetRepairReasons(List<ReasonEntity> repairReasons);
        void SetMaterials(IList<MaterialEntity> materials);
        void PlayTagReadSoundNotification();
        void SetPaymentTypes(IList<PaymentTypeEntity> paymentTypes);
    }
}
