using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IScannedItemView : IView
    {
        void SetRouteJob(RouteJobEntity job, JobContainerTypeMaterialCombination expected = null, bool IsInitializingPage = false);
        void SetIsMaterialComboScan(bool isMaterialComboScan);
        System.Action<ScannedItem> ItemSelected { get; set; }
        System.Action<String> BarcodeEntered { get; set; }
        System.Action<String> BarcodeScanned { get; set; }
        System.Action<bool, bool> SaveConfigurationAction { get; set; }
        System.Action<System.Guid> RemoveItem { get; set; }
        System.Action<double> FillLevelEntered { get; set; }
        System.Action GenerateScannedItem { get; set; }
        System.Action<Decimal> WeightEntered { get; set; }
        System.Action GenerateBarcode { get; set; }
        void SetExpectedItem(ExpectedScannedItem item);
        void SetExpectedComboItem(JobContainerTypeMaterialCombination item);
        void HapticFeedback(ScannedItemHapticFeedbackType type);
        void SetItems(List<ScannedItem> items);
        void SetSelectedItem(ScannedItem item, bool isMaterialScanEnabled = false);
        void PlaySound(bool isError = false);
    }
}
