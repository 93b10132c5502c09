/*
 * Contract for the scanned-item screen. Barcode, fill-level, weight, selection and removal
 * handlers are assigned from outside as Action properties. The set methods push the job, expected
 * item and scanned items into the view, and feedback goes out through HapticFeedback and
 * PlaySound.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IScannedItemView : IView
    {
        /// <summary>
        /// A call that passes only the job gets expected as null and IsInitializingPage as false.
        /// C# fixes these defaults at each call site when that caller is compiled, so changing them
        /// affects existing callers only after they are recompiled.
        /// </summary>
        void SetRouteJob(RouteJobEntity job, JobContainerTypeMaterialCombination expected = null, bool IsInitializingPage = false);
        void SetIsMaterialComboScan(bool isMaterialComboScan);
        Action<ScannedItem> ItemSelected { get; set; }
        Action<string> BarcodeEntered { get; set; }
        Action<string> BarcodeScanned { get; set; }
        Action<bool, bool> SaveConfigurationAction { get; set; }
        Action<Guid> RemoveItem { get; set; }
        Action<double> FillLevelEntered { get; set; }
        Action GenerateScannedItem { get; set; }
        Action<decimal> WeightEntered { get; set; }
        Action GenerateBarcode { get; set; }
        void SetExpectedItem(ExpectedScannedItem item);
        void SetExpectedComboItem(JobContainerTypeMaterialCombination item);
        void HapticFeedback(ScannedItemHapticFeedbackType type);
        void SetItems(List<ScannedItem> items);
        void SetSelectedItem(ScannedItem item, bool isMaterialScanEnabled = false);
        void PlaySound(bool isError = false);
    }
}
