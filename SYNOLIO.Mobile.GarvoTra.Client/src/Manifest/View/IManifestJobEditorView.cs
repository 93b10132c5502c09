/*
 * Job editor contract for manifest labels. The caller fills the scanned labels and a summary of
 * scanned against total labels with per-profile tuples, and can start the barcode scanner or
 * scroll to a label. Hooks report scanning, completed scans with a flag, and label clicks, edits,
 * deletes, resets and printing.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest.View
{
    public interface IManifestJobEditorView : IJobEditorView
    {
        Action BarcodeScanning { get; set; }
        Action<ManifestLabelEntity> ResetScannedLabel { get; set; }
        Action<ManifestLabelEntity> LabelClicked { get; set; }
        Action<ManifestLabelEntity> EditLabel { get; set; }
        Action<ManifestLabelEntity> DeleteLabel { get; set; }
        Action PrintLabels { get; set; }
        Action<string, bool> BarcodeScanComplete { get; set; }
        void ActivateManifestPage();
        void SetIsManifestRequired(bool isManifestRequired);
        void StartBarcodeScanner();
        void ScrollToLabel(ManifestLabelEntity label);
        void SetManifestLabelSummary(int totalScanned, int totalLabels, IList<Tuple<string, int, int>> profileTotals);
        void SetScannedManifestLabels(IList<ManifestLabelEntity> manifestLabels);
    }
}
