using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.RFID;
using SYNOLIO.Mobile.Client.RFID.ArmReader;
using SYNOLIO.Mobile.Client.RFID.TSLReader;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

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
